/*
 * Converts a date field between text like "15.3.2024" and a 16-bit value packed as day in bits
 * 0–4, month in bits 5–8 and years after 2000 in bits 9–15. getRealData passes the field bytes
 * through Packet.AsciiByteToHexNibble and BitConverter into the shared date field, then reads the
 * parts through the day, month and year properties. setFieldData writes the parts through the same
 * properties and encodes date with Packet.HexNibbleToAsciiByte. date therefore keeps the last
 * value converted. checkStringPattern and checkMinMax test user text in the same d.M.yyyy form.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    class DataDate : IfType
    {
        /// <summary>
        /// Byte count of the packed value; getFieldLength doubles it and reports 4.
        /// </summary>
        int len = 2;
        ushort date;
        /// <summary>
        /// The three masks together cover all 16 bits, so setting day, month and year replaces
        /// every bit of date. Their ranges are 0–31, 0–15 and 0–127.
        /// </summary>
        ushort mask1 = 0x1F;  //0000 0000 0001 1111
        ushort mask2 = 0x1E0; //0000 0001 1110 0000
        ushort mask3 = 0xFE00;//1111 1110 0000 0000

        int day
        {
            get
            {
                return ((ushort)(date & mask1));
            }
            set
            {
                date = (ushort)((date & (~mask1)) | value);
            }
        }
        int  month
        {
            get
            {
                return ((ushort)((date & mask2) >> 5));
            }
            set
            {
                date = (ushort)((date & (~mask2)) | (value << 5));
            }
        }
        int year
        {
            get
            {
                return ((ushort)((date & mask3) >> 9));
            }
            set
            {
                date = (ushort)((date & (~mask3)) | (value << 9));
            }
        }

        public int getFieldLength()
        {
            return len * 2; 
        }

        public object getRealData(byte[] data)
        {
            date = BitConverter.ToUInt16(Packet.AsciiByteToHexNibble(data), 0);
            int d, m, y;
            d = day;
            m = month;
            // The stored 7-bit offset counts from 2000, so years run from 2000 to 2127.
            y = year + 2000;
            // Parts are not zero-padded: the packed value 0x306F gives "15.3.2024".
            return (d.ToString() + '.' + m.ToString() + '.' + y.ToString());
        }

        public string ToStringRealData(byte[] data)
        {
            return ((string)getRealData(data));
        }

        /// <summary>
        /// Expects three dot-separated numbers. Fewer parts throw IndexOutOfRangeException, and a
        /// non-numeric part throws FormatException from Convert.ToInt32.
        /// </summary>
        public byte[] setFieldData(string strData)
        {
            string[] parts = strData.Split('.');
            int d = Convert.ToInt32(parts[0]);
            int m = Convert.ToInt32(parts[1]);
            int y = Convert.ToInt32(parts[2]) - 2000;


            // Example: "15.3.2024" gives 15 | 3<<5 | 24<<9 = 0x000F + 0x0060 + 0x3000 = 0x306F.
            day = d;
            month = m;
            year = y;

            // The cast to short keeps the 16 bits. BitConverter.GetBytes returns two bytes in the
            // platform's byte order, the same order ToUInt16 reads in getRealData.
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)date)));
        }
        /// <summary>
        /// Encodes the Date type code as two bytes, in the same way as the value.
        /// </summary>
        public byte[] setFieldType()
        {
            return Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)PelviRen.Formating.Packet.DataType.Date));
        }

        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
                return false;
            }
            // days:   ^(\d|[012]\d|3[01])\.
            // months: (\d|0\d|1[012])\.
            // year: (20\d\d|21[01]\d|212[0-7]), the years that 7 bits above 2000 hold
            string pattern = @"^(\d|[012]\d|3[01])\.(\d|0\d|1[012])\.(20\d\d|21[01]\d|212[0-7])$";
            // Only the digit shape of each part is checked, not the calendar, so 31.2.2024 passes
            // the pattern.
            Match m = Regex.Match(text, pattern);
            return m.Success;
        }

        /// <summary>
        /// Returns true without parsing when both bounds are empty. If only one bound is empty, its
        /// parse fails and the result is false. Bounds are exclusive: an input equal to min or max
        /// gives false.
        /// </summary>
        public bool checkMinMax(string input, string min, string max)
        {
            if ((min == "") && (max == ""))
            {
                return true;
            }
            DateTime inp, mn, mx;
            try
            {
                // With a null provider ParseExact uses the current culture. 'd' and 'M' take one
                // or two digits, so "5.3.2024" and "05.03.2024" both parse.
                inp = DateTime.ParseExact(input, "d.M.yyyy", null);
                mn = DateTime.ParseExact(min, "d.M.yyyy", null);
                mx = DateTime.ParseExact(max, "d.M.yyyy", null);                
            }
            catch
            {
                return false;
            }

            if ((mn < inp) && (inp < mx))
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
