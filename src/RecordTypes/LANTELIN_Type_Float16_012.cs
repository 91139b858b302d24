/*
 * Decodes a 16-bit count plus a format byte at position + 2 into a scaled number. The low five
 * bits of the format byte choose the decimal places and bit 7 adds a ">" prefix. The exact byte
 * 0x40 short-circuits to a fixed lower-bound text.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_012 : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte decPoint = data[position + 2];
            // 0x40 must match the whole byte, so 0xC0 or 0x41 go through normal decoding; the
            // stored count is replaced by 1, so this branch always returns "<0.01".
            if (decPoint == 0x40) {
                value = 1;
                return "<" + ((float)value / (float)100).ToString("F2");
            }
            uint decPointInt = 0;
            byte dPimask = 0x1f;
            decPointInt = (uint)decPoint & dPimask;

            uint limit_flag = 0;
            byte limitmask = 0x80;
            limit_flag = ((uint)decPoint & limitmask) >> 7;

            string decOper = "NA";

            int divisor = 0;
            int decEntry = 0;
            // The code runs opposite to the decimal count: 3 gives one decimal (divide by 10) and
            // 1 gives three (divide by 1000). For example, 12345 with format byte 0x82 (limit bit
            // set, code 2) gives ">123.45".
            if (decPointInt == 3) {
                divisor = 10;
                decEntry = 1;
            } else if (decPointInt == 2) {
                divisor = 100;
                decEntry = 2;
            } else if (decPointInt == 1) {
                divisor = 1000;
                decEntry = 3;
            } else if (decPointInt == 0) {
                divisor = 1;
            }

            if (limit_flag == 1)
                decOper = ">";
            else if (limit_flag == 0)
                decOper = "";

            float floatVal = (float)value / (float)divisor;
            if (decPointInt < 1) {
                int intVal = (int)floatVal;
                return decOper + intVal.ToString();
            }
            else
                return decOper + floatVal.ToString("F" + decEntry.ToString());
        }

    	public int len = 3;
    }
}
