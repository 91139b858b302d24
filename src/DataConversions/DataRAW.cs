using System;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    /// <summary>
    /// A block of len bytes carried as ASCII hex, two characters a byte. Its type code is the
    /// length with bit 15 set, so 4 bytes travel as 0x8004.
    /// </summary>
    class DataRAW : IfType
    {
        int len;

        public DataRAW(int length)
        {
            len = length;
        }

        public int getFieldLength()
        {
            return len * 2;
        }

        /// <summary>
        /// The binary bytes, in the order they were sent.
        /// </summary>
        public object getRealData(byte[] data)
        {
            return Packet.AsciiByteToHexNibble(data);
        }

        public string ToStringRealData(byte[] data)
        {
            return Encoding.ASCII.GetString(Packet.HexNibbleToAsciiByte((byte[])getRealData(data)));
        }

        /// <summary>
        /// Takes hex text such as "0A1B"; lower case is sent as upper case.
        /// </summary>
        public byte[] setFieldData(string strData)
        {
            return Packet.HexNibbleToAsciiByte(Packet.HexStringToBytes(strData));
        }

        public byte[] setFieldType()
        {
            return Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)(len | 0x8000)));
        }

        /// <summary>
        /// Whole bytes only: an even number of hex digits.
        /// </summary>
        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
                return false;
            }
            return Regex.IsMatch(text, @"^([0-9A-Fa-f]{2})+$");
        }

        /// <summary>
        /// The limits are hex numbers and both are inclusive; with both empty any input passes.
        /// </summary>
        public bool checkMinMax(string input, string min, string max)
        {
            if ((min == "") && (max == ""))
            {
                return true;
            }
            long data, mn, mx;
            try
            {
                data = Convert.ToInt64(input, 16);
                mn = Convert.ToInt64(min, 16);
                mx = Convert.ToInt64(max, 16);
            }
            catch
            {
                return false;
            }

            return (mn <= data) && (data <= mx);
        }
    }
}
