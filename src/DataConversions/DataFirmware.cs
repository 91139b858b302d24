/*
 * Carries a firmware field as plain ASCII text, with no hex nibble step and no bit packing. The
 * bytes are decoded and encoded with Encoding.ASCII as they are, and range checks are not
 * supported for this type.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    class DataFirmware : IfType
    {
        /// <summary>
        /// Returned as is by getFieldLength, not doubled as in the packed types.
        /// </summary>
        int len = 4;

        public int getFieldLength()
        {
            return len;
        }

        public object getRealData(byte[] data)
        {
            return (Encoding.ASCII.GetString(data));
        }

        public string ToStringRealData(byte[] data)
        {
            return ((string)getRealData(data));
        }

        /// <summary>
        /// Gives one byte per character. Characters outside ASCII become '?', and the length is not
        /// checked against len.
        /// </summary>
        public byte[] setFieldData(string strData) //return byte[] for writing
        {
            return (Encoding.ASCII.GetBytes(strData));
        }

        public byte[] setFieldType()
        {
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)PelviRen.Formating.Packet.DataType.Firmware)));
        }

        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
                return false;
            }

            // The pattern has no ^ or $ anchors, so a match anywhere in text is enough for
            // success.
            string pattern = @"([+-]?)\s*(?:(?:(?:[^.([{]?(\d+))|(\d+\.\d+(?!\w+)))(?!\w+|\.))(?![([{])";
            Match m = Regex.Match(text, pattern);
            return m.Success;
        }

        public bool checkMinMax(string input, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
}
