/*
 * Saves UserSetting to User_Setting.xml and loads it back, using a path relative to the current
 * working directory.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace PelviRen.Settings
{
    public static class XmlSetting
    {
        public static void SaveSettingToXml(UserSetting setting)
        {
            XmlSerializer serialize = new XmlSerializer(typeof(UserSetting));

            // Creates the file or overwrites an existing one.
            using (TextWriter writer = new StreamWriter(@"User_Setting.xml"))
            {
                serialize.Serialize(writer, setting);
            }
        }

        public static UserSetting LoadSettingFromXml()
        {
            FileStream fs;
            try
            {
                // If the file cannot be opened for any reason, the shared defaults object is
                // returned instead.
                fs = new FileStream("User_Setting.xml", FileMode.Open);
            }
            catch (Exception)
            {
                return UserSetting.Instance;
            }

            XmlSerializer serialize = new XmlSerializer(typeof(UserSetting));
            // DTD processing is prohibited and no resolver is set, so reading fetches no external
            // resources; malformed content still makes Deserialize throw.
            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (fs)
            using (XmlReader reader = XmlReader.Create(fs, readerSettings))
            {
                return (UserSetting)serialize.Deserialize(reader);
            }
        }
    }
}
