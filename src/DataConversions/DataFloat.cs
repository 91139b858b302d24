/*
 * Converts a single-precision float field. getRealData decodes the bytes with
 * Packet.AsciiByteToHexNibble and reads them with BitConverter.ToSingle, and setFieldData goes the
 * other way through Packet.HexNibbleToAsciiByte. Input text is parsed with the invariant culture,
 * so a point is the decimal separator. checkStringPattern and checkMinMax test the text before it
 * is written.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    class DataFloat : IfType
    {
        /// <summary>
        /// A float takes 4 bytes; getFieldLength reports 8.
        /// </summary>
        int len = 4;

        public int getFieldLength()
        {
            return (len * 2);
        }

        public object getRealData(byte[] data)
        {
            return (BitConverter.ToSingle(Packet.AsciiByteToHexNibble(data), 0));
        }

        public string ToStringRealData(byte[] data)
        {
            // Formatted by the current culture's rules.
            return (getRealData(data).ToString());
        }

        public byte[] setFieldData(string strData)
        {
            // Parsed with a point, as checkStringPattern accepts it, whatever the current culture.
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes(Convert.ToSingle(strData, CultureInfo.InvariantCulture))));
        }

        public byte[] setFieldType()
        {
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)Formating.Packet.DataType.Float)));
        }

        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
               
                return false;
            }
            // A point must be followed by a digit: "1.5" and ".5" pass, "1." fails, and exponents
            // or commas are rejected.
            string pattern = @"^([+-]?)\d*(\.(?=\d))?\d*$";
            Match m = Regex.Match(text, pattern);
            return m.Success;
        }

        /// <summary>
        /// Bounds are inclusive: with min "0" and max "10", input "10" gives true. A single empty
        /// bound fails to parse and gives false.
        /// </summary>
        public bool checkMinMax(string input, string min, string max)
        {
            if ((min == "") && (max == ""))
            {
                return true;
            }
            float data, mn, mx;
            try
            {
                data = Convert.ToSingle(input, CultureInfo.InvariantCulture);
                mn = Convert.ToSingle(min, CultureInfo.InvariantCulture);
                mx = Convert.ToSingle(max, CultureInfo.InvariantCulture);
            }
            catch
            {
                return false;
            }

            if ((mn <= data) && (data <= mx))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
