/*
 * Converts a total record count held as an unsigned 16-bit integer. Packet.AsciiByteToHexNibble
 * and BitConverter.ToUInt16 read it, and setFieldData writes it back through
 * Packet.HexNibbleToAsciiByte. checkStringPattern and checkMinMax test the text before it is
 * written.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    class DataTotalRecNum : IfType
    {
        /// <summary>
        /// Two bytes; getFieldLength reports 4.
        /// </summary>
        int len = 2;

        public int getFieldLength()
        {
            return (len * 2);

        }

        public object getRealData(byte[] data)
        {
            return (BitConverter.ToUInt16(Packet.AsciiByteToHexNibble(data), 0));
        }

        public byte[] setFieldData(string strData)
        {
            // Convert.ToUInt16 throws OverflowException above 65535, so "70000" fails here even
            // though the pattern accepts it.
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes(Convert.ToUInt16(strData)))); 
        }

        public byte[] setFieldType()
        {
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)Packet.DataType.TotalRecNum)));
        }

        public string ToStringRealData(byte[] data)
        {
            return ((ushort)getRealData(data)).ToString();
        }

        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
                return false;
            }

            // Only an optional plus sign is allowed in front of the digits.
            string pattern = @"^([+]?)\d+$";
            Match m = Regex.Match(text, pattern);
            return m.Success;
        }

        /// <summary>
        /// Bounds are inclusive within 0–65535. An unparsable or overflowing value, or a single
        /// empty bound, gives false.
        /// </summary>
        public bool checkMinMax(string input, string min, string max)
        {
            if ((min == "") && (max == ""))
            {
                return true;
            }
            ushort data, mn, mx;
            try
            {
                data = Convert.ToUInt16(input);
                mn = Convert.ToUInt16(min);
                mx = Convert.ToUInt16(max);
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
