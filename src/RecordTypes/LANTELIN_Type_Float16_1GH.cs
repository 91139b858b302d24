/*
 * Shows a 16-bit count over ten with one decimal, but the flag byte at position + 2 can replace
 * the value outright. Flag 1 gives the fixed text ">99.9" whatever the count, flag 2 gives "---",
 * and flag 0 gives the plain number, such as "45.6" for 456.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_1GH : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte valOrInf = data[position + 2];
            float floatVal = (float)value / (float)10;
            // Flags other than 0, 1 or 2 leave "NA" in front of the number.
            string decOper = "NA";
            if (valOrInf == 0x01) {
                decOper = ">99.9";
                return decOper;
            }
            else if (valOrInf == 0x00) {
                decOper = "";
            } else if (valOrInf == 0x02) {
                decOper = "---";
                return decOper;
            }

            return decOper + floatVal.ToString("F1");
        }

    	public int len = 3;
    }
}
