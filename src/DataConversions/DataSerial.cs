/*
 * Converts a serial number field held as a signed 32-bit integer. The bytes are decoded by
 * Packet.AsciiByteToHexNibble and read with BitConverter.ToInt32, and setFieldData encodes an
 * integer back through Packet.HexNibbleToAsciiByte. checkStringPattern and checkMinMax test the
 * text before it is written.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    class DataSerial : IfType
    {
        /// <summary>
        /// Four bytes of integer; getFieldLength reports 8.
        /// </summary>
        int len = 4;

        public int getFieldLength()
        {
            return len*2;

        }

        public object getRealData(byte[] data)
        {
            return (BitConverter.ToInt32(Packet.AsciiByteToHexNibble(data),0));
        }

        public byte[] setFieldData(string strData)
        {
            // Convert.ToInt32 throws OverflowException above 2147483647 or below -2147483648, and
            // FormatException on non-digits.
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes(Convert.ToInt32(strData)))); 
        }

        public byte[] setFieldType()
        {
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)Formating.Packet.DataType.Serial)));
        }

        public string ToStringRealData(byte[] data)
        {
            return (((int)getRealData(data)).ToString());
        }

        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
                return false;
            }
            // Allows a sign and then digits only. The pattern sets no length limit, so
            // out-of-range numbers still pass it.
            string pattern = @"^([+-]?)\d+$";
            Match m = Regex.Match(text, pattern);
            return m.Success;
        }

        /// <summary>
        /// Bounds are inclusive. Any unparsable or overflowing value gives false, and so does a
        /// single empty bound.
        /// </summary>
        public bool checkMinMax(string input, string min, string max)
        {
            if ((min == "") && (max == ""))
            {
                return true;
            }
            int data, mn, mx;
            try
            {
                data = Convert.ToInt32(input);
                mn = Convert.ToInt32(min);
                mx = Convert.ToInt32(max);
            }
            catch
            {
                return false;
            }

            if ( (mn <= data) && (data <= mx) )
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
