/*
 * Scales a 16-bit count by ten to the power given in the low five bits of the byte at position +
 * 2. Bit 7 of that byte adds a ">" prefix and bit 5 appends "k"; bit 6 is ignored.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_NK : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte decPoint = data[position + 2];
            uint decPointInt = 0;
            byte dPimask = 0x1f;
            decPointInt = (uint)decPoint & dPimask;

            uint limit_flag = 0;
            byte limitmask = 0x80;
            // Each flag is shifted down to a single bit, so it is always 0 or 1 and one of the two
            // branches below always runs.
            limit_flag = ((uint)decPoint & limitmask) >> 7;

            string decOper = "NA";

            uint denomOper = 0;
            byte denomOpermask = 0x20;
            denomOper = ((uint)decPoint & denomOpermask) >> 5;

            string denom_string = "NA";

            if (limit_flag == 1)
                decOper = ">";
            else if (limit_flag == 0)
                decOper = "";

            if (denomOper == 1)
                denom_string = "k";
            else if (denomOper == 0)
                denom_string = "";

            int divisor = 1;
            for (int i = 0; i < decPointInt; i++) {
                divisor *= 10;
            }

            // Count 1500 with byte 0xA1 (bit 7, bit 5, one decimal) gives ">150.0k"; with byte
            // 0x20 it takes the integer branch and gives "1500k".
            float floatVal = (float)value / (float)divisor;
            if (decPointInt < 1) {
                int intVal = (int)floatVal;
                return decOper + intVal.ToString() + denom_string;
            }

            return decOper + floatVal.ToString("F" + decPointInt.ToString()) + denom_string;
        }

    	public int len = 3;
    }
}
