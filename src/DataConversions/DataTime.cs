/*
 * Converts a time field between text like "13:45:30" and a 32-bit value packed as hour in bits
 * 0–4, minute in bits 5–10 and second in bits 11–16. Bits 17–31 are ignored by getRealData and
 * cleared by setFieldData. getRealData decodes the bytes into the shared time field and reads the
 * parts through the hour, minute and second properties. setFieldData writes them through the same
 * properties and encodes time with Packet.HexNibbleToAsciiByte. checkStringPattern and checkMinMax
 * test text in the H:m:s form.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using PelviRen.Formating;

namespace PelviRen.DataConversions
{
    class DataTime : IfType
    {
        /// <summary>
        /// Four bytes; getFieldLength reports 8.
        /// </summary>
        int len = 4;
        uint time;
        uint mask1 = 0x1F;      //0000    0000   0000   0000   0000   0000  0001  1111
        uint mask2 = 0x7E0;     //0000    0000   0000   0000   0000 0111 1110 0000
        uint mask3 = 0x1F800;   //0000    0000   0000   0001   1111 1000 0000 0000
        /// <summary>
        /// The four masks together cover all 32 bits. hour holds 0–31, and minute and second each
        /// hold 0–63.
        /// </summary>
        uint mask4 = 0xFFFE0000;//1111 1111 1111 1110 0000 0000 0000 0000

        uint hour
        {
            get
            {
                return ((time & mask1));
            }
            set
            {
                time = ((time & (~mask1)) | value);
            }
        }
        uint minute
        {
            get
            {
                return ((time & mask2) >> 5);
            }
            set
            {
                time = ((time & (~mask2)) | (value << 5));
            }
        }
        uint second
        {
            get
            {
                return ((time & mask3) >> 11);
            }
            set
            {
                time = ((time & (~mask3)) | (value << 11));
            }
        }
        uint n_a
        {
            get
            {
                return ((time & mask4) >> 17);
            }
            set
            {
                time = ((time & (~mask4)) | (value << 17));
            }
        }

        public int getFieldLength()
        {
            return len*2;
        }

        public object getRealData(byte[] data)
        {
            time = BitConverter.ToUInt32(Packet.AsciiByteToHexNibble(data), 0);
            uint h, m, s;
            h = hour;
            m = minute;
            s = second;
            // Parts are not zero-padded: 9 hours, 5 minutes and 7 seconds give "9:5:7".
            return (h.ToString() + ':' + m.ToString() + ':' + s.ToString());
        }

        public string ToStringRealData(byte[] data)
        {
            return ((string)getRealData(data));
        }

        /// <summary>
        /// Needs at least three colon-separated parts; any further parts are ignored.
        /// Convert.ToUInt32 throws on a negative or non-numeric part.
        /// </summary>
        public byte[] setFieldData(string strData)
        {
            string[] parts = strData.Split(':');
            uint h = Convert.ToUInt32(parts[0]);
            uint m = Convert.ToUInt32(parts[1]);
            uint s = Convert.ToUInt32(parts[2]);

            // Clearing the top bits first makes the result independent of any value left in time
            // by an earlier call.
            n_a = 0;
            hour = h;
            minute = m;
            // Example: "13:45:30" gives 13 | 45<<5 | 30<<11 = 13 + 1440 + 61440 = 62893 (0xF5AD).
            second = s;

            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes(time)));
        }

        public byte[] setFieldType()
        {
            return (Packet.HexNibbleToAsciiByte(BitConverter.GetBytes((short)PelviRen.Formating.Packet.DataType.Time)));
        }

        public bool checkStringPattern(string text)
        {
            if ((text == null) || (text == ""))
            {
                return false;
            }
            // hour:   ^(?:(?:[0-1]{0,1}[0-9])|(?:2[0-3]))
            //":"
            // minutes: [0-5]{0,1}[0-9]
            // ":"
            // seconds: [0-5]{0,1}[0-9]
            string pattern = @"^(?:(?:[0-1]{0,1}[0-9])|(?:2[0-3])):[0-5]{0,1}[0-9]:[0-5]{0,1}[0-9]$";
            // Hours run 0–23, and minutes and seconds run 0–59. Each part has one or two digits,
            // so "9:5:7" passes.
            Match m = Regex.Match(text, pattern);
            return m.Success;
        }

        /// <summary>
        /// Convert.ToDateTime parses by the current culture. A time-only string takes today's date,
        /// so the three values compare by time of day. Bounds are inclusive, and any parse failure
        /// gives false.
        /// </summary>
        public bool checkMinMax(string input, string min, string max)
        {
            if ((min == "") && (max == ""))
            {
                return true;
            }
            DateTime data, mn, mx;
            try
            {
                data = Convert.ToDateTime(input);
                mn = Convert.ToDateTime(min);
                mx = Convert.ToDateTime(max);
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
