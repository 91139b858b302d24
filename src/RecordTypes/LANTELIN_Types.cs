/*
 * Turns raw fields of stored measurement records into display strings. Each class implements
 * IfRecordType with two ToStringRealData overloads, one reading whole bytes from a byte array at a
 * byte offset and one reading single bits from a BitArray at a bit offset, and each class supports
 * only one of them, throwing NotSupportedException from the other. The LANTELIN_ classes read
 * bytes, mostly through BitConverter, which follows the platform's byte order. Most Type_ classes
 * build an unsigned value from consecutive bits, with the first bit as the least significant.
 * Codes that a class does not map give "NA", an empty string or a prefixed number, depending on
 * the class, and the min and max arguments are ignored by every class except Type_GUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace PelviRen.RecordTypes
{
    /// <summary>
    /// Decodes a three-byte field made of a 16-bit raw value and a control byte. The low five bits
    /// of the control byte give the number of decimal places and the top bit marks the value as a
    /// lower bound. For example, bytes 0xD2 0x04 0x82 give raw value 1234, two decimals and the
    /// flag set, so the result is "&gt;12.34".
    /// </summary>
    internal class LANTELIN_Type_Float16_N : IfRecordType
    {
        /// <summary>
        /// Width in bytes of the field that the byte overload reads: two value bytes plus the
        /// control byte.
        /// </summary>
        public int len = 3;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            // Throws if fewer than two bytes remain after position, and reading the control byte
            // below needs a third byte.
            UInt16 val = BitConverter.ToUInt16(data, position);
            byte res = data[position + 2];
            UInt32 dp = 0;
            byte mask = 0x1F;
            // Five bits allow 0 to 31 decimal places, and bits 5 and 6 of the control byte are not
            // read.
            dp = (UInt32)(res & mask);
            UInt32 limit_flag = 0;
            byte mask2 = 0x80;
            // Shifting by 7 leaves only 0 or 1, so exactly one of the two branches below runs.
            limit_flag = (UInt32)(res & mask2) >> 7;
            string limit = "NA";
            if (limit_flag == 1)
            {
                limit = ">";
            }
            else if (limit_flag == 0)
            {
                limit = "";
            }
            // Builds 10 raised to the number of decimal places by repeated multiplication, so dp 3
            // gives a divisor of 1000.
            int powr = 1;
            for (int i = 0; i < dp; i++)
                powr *= 10;
            float res_val = (float)val / (float)powr;
            // With no decimal places the divisor is 1, so the cast to int prints the raw value
            // with no fraction.
            if (dp < 1)
            {
                return limit + ((int)res_val).ToString();
            }
            // The format string fixes the digit count to dp, so raw value 5 with dp 3 prints
            // "0.005" and not "0.01".
            return limit + res_val.ToString("F" + dp.ToString());
        }
    }
    /// <summary>
    /// Reads two bytes as an unsigned value in tenths, so raw 253 gives "25.3". The highest value,
    /// 65535, gives "6553.5".
    /// </summary>
    internal class LANTELIN_Type_Float16_1 : IfRecordType
    {
        public int len = 2;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            UInt16 val = BitConverter.ToUInt16(data, position);

            // The "F1" format uses the current culture's decimal separator.
            return ((float)val / 10.0f).ToString("F1");
        }
    }
    /// <summary>
    /// Maps a one-byte code to a phase-sequence label, and any code other than 0, 1 or 2 gives
    /// "NA".
    /// </summary>
    internal class LANTELIN_Type_Rotation : IfRecordType
    {
        public enum Type
        {
            OPT_0 = 0,
            OPT_1 = 1,
            OPT_2 = 2,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            // Widening the byte lets the switch compare it with the int-cast enum members.
            UInt16 val = data[position];
            string res = "NA";
            switch (val)
            {
                case (int)Type.OPT_0:
                    res = "---";
                    break;
                case (int)Type.OPT_1:
                    res = "1-2-3";
                    break;
                case (int)Type.OPT_2:
                    res = "3-2-1";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Matches the whole byte against 1, 2 and 4. Although these look like single bits, a combined
    /// value such as 3 matches no case and gives "NA".
    /// </summary>
    internal class LANTELIN_Type_Volt_Sys : IfRecordType
    {
        public enum Type
        {
            OPT_1 = 1,
            OPT_2 = 2,
            OPT_4 = 4,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_1:
                    res = "TN/TT";
                    break;

                case (int)Type.OPT_2:
                    res = "IT";
                    break;

                case (int)Type.OPT_4:
                    res = "LV";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// The enum member names carry the displayed number, not the stored code, so code 0 shows "50"
    /// and code 1 shows "25".
    /// </summary>
    internal class LANTELIN_Type_RCD_ULimit : IfRecordType
    {
        public enum Type
        {
            OPT_50 = 0,
            OPT_25 = 1,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_50:
                    res = "50";
                    break;
                case (int)Type.OPT_25:
                    res = "25";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Maps codes 0 to 5 to multiplier labels, where code 0 prints "x½", and any higher code gives
    /// "NA".
    /// </summary>
    internal class LANTELIN_Type_RCD_Factor : IfRecordType
    {
        public enum Type
        {
            OPT_x05 = 0,
            OPT_x1 = 1,
            OPT_x2 = 2,
            OPT_x5 = 3,
            OPT_x10 = 4,
            OPT_x33 = 5,
        }
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_x05:
                    res = "x½";
                    break;
                case (int)Type.OPT_x1:
                    res = "x1";
                    break;
                case (int)Type.OPT_x2:
                    res = "x2";
                    break;
                case (int)Type.OPT_x5:
                    res = "x5";
                    break;
                case (int)Type.OPT_x10:
                    res = "x10";
                    break;
                case (int)Type.OPT_x33:
                    res = "x33";
                    break;
            }
            return res;
        }
    }
    internal class LANTELIN_Type_RCD_Polarity : IfRecordType
    {
        public enum Type
        {
            POS = 0,
            NEG = 1,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Only bit 0 carries the polarity. Bits 1-7 of the same byte hold the RCD type, which
        /// LANTELIN_Type_RCD_Type reads, so both types can be given the same byte.
        /// </summary>
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            byte mask_1 = 0b00000001;

            // Only bit 0 survives the mask, so val can only be 0 or 1 and the "NA" default is
            // never returned.
            uint val = (uint)data[position] & mask_1;

            string res = "NA";

            switch (val)
            {
                case (int)Type.POS:
                    res = "pos";
                    break;
                case (int)Type.NEG:
                    res = "neg";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Maps the code held in bits 1 to 7 of a byte to an RCD type label. Codes 6 and 7 both print
    /// "EVSE", so the G and S variants look the same in the output.
    /// </summary>
    internal class LANTELIN_Type_RCD_Type : IfRecordType
    {
        public enum Type
        {
            OPT_ACG = 0,
            OPT_ACS = 1,
            OPT_AFG = 2,
            OPT_AFS = 3,
            OPT_BBG = 4,
            OPT_BBS = 5,
            OPT_EVG = 6,
            OPT_EVS = 7,
        }
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            // Bit 0 is the polarity bit, which LANTELIN_Type_RCD_Polarity reads. Bits 1-7 are shifted
            // down to form the type code, so byte 0x05 gives type 2 ("A,F G") with negative
            // polarity.
            byte mask_1 = 0b11111110;

            // After the shift val ranges from 0 to 127, and any value above 7 falls through to
            // "NA".
            uint val = ((uint)data[position] & mask_1) >> 1;
            string res = "NA";

            switch (val)
            {
                case (int)Type.OPT_ACG:
                    res = "AC G";
                    break;
                case (int)Type.OPT_ACS:
                    res = "AC S";
                    break;
                case (int)Type.OPT_AFG:
                    res = "A,F G";
                    break;
                case (int)Type.OPT_AFS:
                    res = "A,F S";
                    break;
                case (int)Type.OPT_BBG:
                    res = "B,B+ G";
                    break;
                case (int)Type.OPT_BBS:
                    res = "B,B+ S";
                    break;
                case (int)Type.OPT_EVG:
                    res = "EVSE";
                    break;
                case (int)Type.OPT_EVS:
                    res = "EVSE";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Reads the whole byte as an index into the current list from 6 to 1000, and any value from 8
    /// to 255 gives "NA".
    /// </summary>
    internal class LANTELIN_Type_RCD_Current : IfRecordType
    {
        public enum Type
        {
            OPT_6 = 0,
            OPT_10 = 1,
            OPT_30 = 2,
            OPT_100 = 3,
            OPT_300 = 4,
            OPT_500 = 5,
            OPT_650 = 6,
            OPT_1000 = 7,
        }

        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_6:
                    res = "6";
                    break;
                case (int)Type.OPT_10:
                    res = "10";
                    break;
                case (int)Type.OPT_30:
                    res = "30";
                    break;
                case (int)Type.OPT_100:
                    res = "100";
                    break;
                case (int)Type.OPT_300:
                    res = "300";
                    break;
                case (int)Type.OPT_500:
                    res = "500";
                    break;
                case (int)Type.OPT_650:
                    res = "650";
                    break;
                case (int)Type.OPT_1000:
                    res = "1000";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Maps sub-function codes to labels. Code 67 equals 3 plus 64, but the switch needs an exact
    /// match, so other values with bit 6 set give "NA".
    /// </summary>
    internal class LANTELIN_Type_RCD_Subfunction : IfRecordType
    {
        public enum Type
        {
            OPT_RCDTIME = 0,
            OPT_RCDRAMP = 1,
            OPT_RCDAUTO = 2,
            OPT_RCDUC = 3,
            OPT_RCDUCLV = 67,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_RCDTIME:
                    res = "Time";
                    break;
                case (int)Type.OPT_RCDRAMP:
                    res = "Ramp";
                    break;
                case (int)Type.OPT_RCDAUTO:
                    res = "Auto";
                    break;
                case (int)Type.OPT_RCDUC:
                    res = "Uc";
                    break;
                case (int)Type.OPT_RCDUCLV:
                    res = "Uc LV";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Same pattern as the RCD sub-function type: code 64 is 0 plus 64 and prints "Loop LV", while
    /// values such as 65 match no case and give "NA".
    /// </summary>
    internal class LANTELIN_Type_Loop_Subfunction : IfRecordType
    {
        public enum Type
        {
            OPT_LOOP = 0,
            OPT_LOOPRCD = 1,
            OPT_LOOPRS = 2,
            OPT_LOOPLV = 64,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_LOOP:
                    res = "Loop";
                    break;
                case (int)Type.OPT_LOOPRCD:
                    res = "RCD";
                    break;
                case (int)Type.OPT_LOOPRS:
                    res = "Rs";
                    break;
                case (int)Type.OPT_LOOPLV:
                    res = "Loop LV";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Reads exactly four bytes as ASCII text and removes NUL characters. It then maps two special
    /// strings, three spaces followed by "0" or by "1", to "off" and "custom", and returns any
    /// other text as it is.
    /// </summary>
    internal class LANTELIN_Type_String4 : IfRecordType
    {
        public int len = 4;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            // The byte count comes from len, so the field width and the amount read cannot drift
            // apart. Bytes above 0x7F decode as "?".
            string res = Encoding.ASCII.GetString(data, position, len);
            // NUL removal runs before the switch, so a NUL inside the four bytes shortens the
            // string and it then no longer matches either special case.
            res = res.Replace("\0", "");

            switch (res)
            {
                case "   0":
                    return "off";
                case "   1":
                    return "custom";
            }
            return res;
        }
    }
    /// <summary>
    /// Reads a 16-bit value in hundredths. Results of 1 or more are truncated to a whole number, so
    /// raw 250 gives 2.5 and prints "2". Results below 1 keep two decimals, so raw 75 prints
    /// "0.75".
    /// </summary>
    internal class LANTELIN_Type_Riso_Limit : IfRecordType
    {
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            UInt16 val = BitConverter.ToUInt16(data, position);
            float val2 = (float)val / 100.0f;

            // A raw value of exactly 100 gives 1.0, which takes the integer branch and prints "1".
            if (val2 >= 1.0)
            {
                return ((int)val2).ToString();
            }
            return val2.ToString("F2");
        }
    }
    /// <summary>
    /// Maps codes 0 to 4 to a test voltage from 50 to 1000, and any other code gives "NA".
    /// </summary>
    internal class LANTELIN_Type_Riso_Test_V : IfRecordType
    {
        public enum Type
        {
            OPT_ISOMODE50 = 0,
            OPT_ISOMODE100 = 1,
            OPT_ISOMODE250 = 2,
            OPT_ISOMODE500 = 3,
            OPT_ISOMODE1000 = 4,
        }
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";
            switch (data[position])
            {
                case (int)Type.OPT_ISOMODE50:
                    res = "50";
                    break;
                case (int)Type.OPT_ISOMODE100:
                    res = "100";
                    break;
                case (int)Type.OPT_ISOMODE250:
                    res = "250";
                    break;
                case (int)Type.OPT_ISOMODE500:
                    res = "500";
                    break;
                case (int)Type.OPT_ISOMODE1000:
                    res = "1000";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Two-way code: 0 prints "Re", 1 prints "Ro", and any other byte gives "NA".
    /// </summary>
    internal class LANTELIN_Type_RpeSubfunction : IfRecordType
    {
        public enum Type
        {
            OPT_RPERE = 0,
            OPT_RPERO = 1,
        }
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";

            switch (data[position])
            {
                case (int)Type.OPT_RPERE:
                    res = "Re";
                    break;
                case (int)Type.OPT_RPERO:
                    res = "Ro";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Decodes a three-byte time. On a little-endian platform the bytes are second, minute and hour
    /// in that order, so bytes 0x1E 0x2D 0x0E give "14:45:30".
    /// </summary>
    internal class LANTELIN_Type_Time : IfRecordType
    {
        /// <summary>
        /// Holds the last decoded value. The hour, minute and second properties read it, so the
        /// byte overload must store it before it formats anything.
        /// </summary>
        private UInt32 date;
        private int len = 3;
        private UInt32 mask1 = 0x0000FF;
        private UInt32 mask2 = 0x00FF00;
        private UInt32 mask3 = 0xFF0000;

        private int hour { get { return (UInt16)((date & mask3) >> 16); } }
        private int minute { get { return (UInt16)((date & mask2) >> 8); } }
        private int second { get { return (int)((date & mask1) >> 0); } }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            // The buffer has four bytes because ToUInt32 needs four, and the unused top byte stays
            // zero, so it never reaches mask3.
            byte[] tempArr = new byte[len + 1];
            for (int i = 0; i < len; i++)
            {
                tempArr[i] = data[position + i];
            }
            date = BitConverter.ToUInt32(tempArr, 0);

            // The "00" format pads single digits, such as 5 to "05", but does not check the range,
            // so a byte of 99 prints as "99".
            var hourStr = hour.ToString("00");
            var minString = minute.ToString("00");
            var secString = second.ToString("00");

            return hourStr + ":" + minString + ":" + secString;
        }

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// One byte in tenths: raw 37 gives "3.7", and the largest value, 255, gives "25.5".
    /// </summary>
    internal class LANTELIN_Type_Float8_1 : IfRecordType
    {
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            return ((float)data[position] / 10).ToString("F1");
        }
    }
    /// <summary>
    /// Reads a 16-bit value followed by a flag byte. Flag 1 returns only "OL" and drops the number,
    /// flag 0 returns the plain number, and any other flag keeps the "NA" prefix, so flag 2 with
    /// value 5 gives "NA5".
    /// </summary>
    internal class LANTELIN_Type_Uint16_OL : IfRecordType
    {
        public int len = 3;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            UInt16 val = BitConverter.ToUInt16(data, position);
            byte is_limit_or_ol = data[position + 2];
            string res = "NA";
            if (is_limit_or_ol == 1)
            {
                res = "OL";
                return res;
            }
            else if (is_limit_or_ol == 0)
            {
                res = "";
                return res + val.ToString();
            }

            return res + val.ToString();
        }
    }
    /// <summary>
    /// Like the overload-flag type, but flag 1 adds a "&gt;" prefix and keeps the number, so value
    /// 40 gives "&gt;40". A flag other than 0 or 1 likewise gives an "NA" prefix.
    /// </summary>
    internal class LANTELIN_Type_Uint16_G : IfRecordType
    {
        public int len = 3;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            UInt16 val = BitConverter.ToUInt16(data, position);
            byte is_limit = data[position + 2];
            string res = "NA";
            if (is_limit == 1)
            {
                res = ">";
            }
            else if (is_limit == 0)
            {
                res = "";
            }

            return res + val.ToString();
        }
    }
    /// <summary>
    /// Prints one byte as a decimal number from 0 to 255.
    /// </summary>
    internal class LANTELIN_Type_Uint8 : IfRecordType
    {
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            return data[position].ToString();
        }
    }
    /// <summary>
    /// Prints two bytes, read by BitConverter, as a decimal number from 0 to 65535.
    /// </summary>
    internal class LANTELIN_Type_Uint16 : IfRecordType
    {
        public int len = 2;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            return (BitConverter.ToUInt16(data, position)).ToString();
        }
    }
    /// <summary>
    /// Decodes a three-byte date. On a little-endian platform the bytes are year, month and day in
    /// that order. The year byte is an offset added to 1970 and printed in full without padding,
    /// while day and month are padded to two digits.
    /// </summary>
    internal class LANTELIN_Type_Date : IfRecordType
    {
        private UInt32 date;
        private int len = 3;
        private UInt32 mask1 = 0x0000FF;
        private UInt32 mask2 = 0x00FF00;
        private UInt32 mask3 = 0xFF0000;

        /// <summary>
        /// Each property masks one byte of the stored value and shifts it down to the range 0 to
        /// 255.
        /// </summary>
        private int day { get { return (UInt16)((date & mask3) >> 16); } }
        private int month { get { return (UInt16)((date & mask2) >> 8); } }
        private int year { get { return (UInt16)((date & mask1) >> 0); } }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            // The array gets a fourth, zero byte so that ToUInt32 has enough input. It is the same
            // layout as LANTELIN_Type_Time.
            byte[] tempArr = new byte[len + 1];
            for (int i = 0; i < len; i++)
            {
                tempArr[i] = data[position + i];
            }
            date = BitConverter.ToUInt32(tempArr, 0);

            string dayStr = day.ToString("00");
            string monStr = month.ToString("00");
            string yearStr = (year + 1970).ToString();

            return dayStr + "/" + monStr + "/" + yearStr;

        }

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Builds a three-bit code, so values range from 0 to 7. Codes 0 to 5 name a device class, and
    /// codes 6 and 7 give an empty string.
    /// </summary>
    internal class Type_DutType : IfRecordType
    {
        public int len = 3;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            // Bit position+i sets bit i of val, so the first bit is the least significant. For
            // example, bits true, false, true give 5, which prints "3-Phase Adapter". Reading past
            // the end of the BitArray throws ArgumentOutOfRangeException.
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }

            switch (val)
            {
                case 0x00:
                    return "Class I";
                case 0x01:
                    return "Class II";
                case 0x02:
                    return "RCD";
                case 0x03:
                    return "PRCD";
                case 0x04:
                    return "Cable";
                case 0x05:
                    return "3-Phase Adapter";
                default:
                    return "";
            }
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Decodes a 16-bit packed date: day in bits 0 to 4, month in bits 5 to 8, and a 7-bit year
    /// offset from 2000 in bits 9 to 15. It prints the values with dots and without zero padding.
    /// </summary>
    internal class Type_Date : IfRecordType
    {
        private UInt16 date;
        private int len = 16;
        private UInt16 mask1 = 0b_0000_0000_0001_1111;
        private UInt16 mask2 = 0b_0000_0001_1110_0000;
        private UInt16 mask3 = 0b_1111_1110_0000_0000;

        /// <summary>
        /// Each getter masks its field and shifts it to bit 0. For example, low bits 01111 give day
        /// 15, and the 7-bit year ranges from 0 to 127 before the offset is added.
        /// </summary>
        private int day { get { return (UInt16)((date & mask1) >> 0); } set { date = (UInt16)(date & ~mask1 | (UInt16)(value << 0)); } }
        private int month { get { return (UInt16)((date & mask2) >> 5); } set { date = (UInt16)(date & ~mask2 | (UInt16)(value << 5)); } }
        private int year { get { return (UInt16)((date & mask3) >> 9); } set { date = (UInt16)(date & ~mask3 | (UInt16)(value << 9)); } }

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            // Copying the bits into a fresh 16-bit array lets CopyTo pack them into two bytes,
            // with array bit i going to bit i mod 8 of byte i / 8.
            BitArray tempArr = new BitArray(len);
            for (int i = 0; i < len; i++)
            {
                tempArr[i] = data[position + i];
            }
            byte[] ret = new byte[2];
            tempArr.CopyTo(ret, 0);
            // On a little-endian platform ToUInt16 makes array bit i into bit i of date, so the
            // masks above line up with the bit order of the record.
            date = BitConverter.ToUInt16(ret, 0);

            Int32 dayInt = day;
            Int32 monInt = month;
            Int32 yearInt = year;
            yearInt += 2000;

            return dayInt.ToString() + "." + monInt.ToString() + "." + yearInt.ToString();

        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Builds a two-bit cable status: 0 prints "GOOD", 1 prints "OPEN", 2 prints "SHORT", and 3
    /// gives an empty string.
    /// </summary>
    internal class Type_CableVal : IfRecordType
    {
        public int len = 2;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }
            if (val == 0x00)
            {
                return "GOOD";
            }
            if (val == 0x01)
            {
                return "OPEN";
            }
            if (val == 0x02)
            {
                return "SHORT";
            }
            return "";
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Reads a 9-bit unsigned value (0 to 511) followed at once by a 2-bit relation code, so the
    /// field spans 11 bits. Sign code 2 with value 300 gives "&gt;300".
    /// </summary>
    internal class Type_MeasVal11 : IfRecordType
    {
        public int meas_len = 9;
        public int sign_len = 2;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val_1 = 0;
            string val_str;
            UInt16 val_2 = 0;
            string sign_str;
            for (int i = 0; i < meas_len; i++)
            {
                if (data[i + position])
                {
                    val_1 |= (UInt16)(1 << i);
                }
            }
            val_str = val_1.ToString();

            // The sign bits start right after the value bits, at position + meas_len, and are
            // assembled the same way, starting from the least significant bit.
            for (int i = 0; i < sign_len; i++)
            {
                if (data[i + position + meas_len])
                {
                    val_2 |= (UInt16)(1 << i);
                }
            }
            if (val_2 == 0x01)
            {
                sign_str = "<";
            }
            else if (val_2 == 0x02)
            {
                sign_str = ">";
            }
            else
            {
                sign_str = "";
            }
            return sign_str + val_str;
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Reads an 11-bit value in hundredths (0 to 2047, so at most 20.47) followed by a 2-bit
    /// relation code, 13 bits in all. Raw 1234 with sign code 1 gives "&lt;12.34".
    /// </summary>
    internal class Type_MeasVal13 : IfRecordType
    {
        public int meas_len = 11;
        public int sign_len = 2;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val_1 = 0;
            float val_2;
            string val_str;
            UInt16 val_3 = 0;
            string sign_str;
            for (int i = 0; i < meas_len; i++)
            {
                if (data[i + position])
                {
                    val_1 |= (UInt16)(1 << i);
                }
            }
            val_2 = (float)val_1 / 100;
            // The "n2" format uses the current culture's separators and adds group separators,
            // although the 11-bit range keeps every result below 1000.
            val_str = val_2.ToString("n2");

            for (int i = 0; i < sign_len; i++)
            {
                if (data[i + position + meas_len])
                {
                    val_3 |= (UInt16)(1 << i);
                }
            }
            if (val_3 == 0x01)
            {
                sign_str = "<";
            }
            else if (val_3 == 0x02)
            {
                sign_str = ">";
            }
            else
            {
                sign_str = "";
            }
            return sign_str + val_str;
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Matches one byte against the FactoryRecordType.FuncType members, cast to int, to name the
    /// measuring function, and any other byte gives "NA".
    /// </summary>
    internal class LANTELIN_Type_Function : IfRecordType
    {
        public int len = 1;
        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            string res = "NA";
            switch (data[position])
            {
                case (int)FactoryRecordType.FuncType.LANTELIN_EARTH_RES:
                    res = "Earth resistance";
                    break;
                case (int)FactoryRecordType.FuncType.LANTELIN_CONT:
                    res = "Continuity";
                    break;
                case (int)FactoryRecordType.FuncType.LANTELIN_RISO:
                    res = "R insulation";
                    break;
                case (int)FactoryRecordType.FuncType.LANTELIN_LINE:
                    res = "Line impedance";
                    break;
                case (int)FactoryRecordType.FuncType.LANTELIN_LOOP:
                    res = "Loop impedance";
                    break;
                case (int)FactoryRecordType.FuncType.LANTELIN_RCD:
                    res = "RCD";
                    break;
                case (int)FactoryRecordType.FuncType.LANTELIN_VOLTAGE:
                    res = "Voltage";
                    break;
            }
            return res;
        }
    }
    /// <summary>
    /// Builds a two-bit code for test current and phase. Codes 0 to 2 are checked in turn, and
    /// every other value, which with two bits can only be 3, returns "150mA/180deg".
    /// </summary>
    internal class Type_RcdTest : IfRecordType
    {
        public int len = 2;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }

            if (val == 0x00)
            {
                return "30mA/0deg";
            }
            if (val == 0x01)
            {
                return "30mA/180deg";
            }
            if (val == 0x02)
            {
                return "150mA/0deg";
            }
            return "150mA/180deg";
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Prints a 9-bit unsigned value (0 to 511) as a whole number, with no scaling or sign.
    /// </summary>
    internal class Type_RcdMeasVal : IfRecordType
    {
        public int len = 9;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }

            return val.ToString();
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Same 11-bit, hundredths decoding as the signed 13-bit type but without sign bits, so raw
    /// 2047 prints "20.47".
    /// </summary>
    internal class Type_MeasVal : IfRecordType
    {
        public int len = 11;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            float val2;
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }
            val2 = (float)val / 100;

            return val2.ToString("n2");
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Decodes a standalone two-bit relation code: 1 gives "&lt;", 2 gives "&gt;", and 0 or 3 give
    /// an empty string.
    /// </summary>
    internal class Type_RelSign : IfRecordType
    {
        public int len = 2;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }

            if (val == 0x01)
            {
                return "<";
            }
            if (val == 0x02)
            {
                return ">";
            }
            return "";
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// A single bit picks the insulation test voltage: a set bit gives "250V" and a clear bit gives
    /// "500V".
    /// </summary>
    internal class Type_RisoVol : IfRecordType
    {
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            if (data[position])
            {
                return "250V";
            }
            return "500V";
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// A single bit gives the verdict: a set bit is "PASS" and a clear bit is "FAIL".
    /// </summary>
    internal class Type_TestRes : IfRecordType
    {
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            if (data[position])
            {
                return "PASS";
            }
            return "FAIL";
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Reads no data at all and returns the caller's min argument unchanged, which may be null.
    /// </summary>
    internal class Type_GUI : IfRecordType
    {
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            return min;
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    internal class Type_Valid : IfRecordType
    {
        public int len = 1;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            // bool.ToString gives "True" or "False", with a capital first letter.
            return data[position].ToString();
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Builds a 10-bit unsigned number, from 0 to 1023, with the first bit as the least
    /// significant, and prints it in decimal.
    /// </summary>
    internal class Type_RecNum : IfRecordType
    {
        public int len = 10;

        public string ToStringRealData(BitArray data, int position, string min, string max)
        {
            UInt16 val = 0;
            for (int i = 0; i < len; i++)
            {
                if (data[i + position])
                {
                    val |= (UInt16)(1 << i);
                }
            }
            return val.ToString();
        }

        public string ToStringRealData(byte[] data, int position, string min, string max)
        {
            throw new NotSupportedException();
        }
    }
}
