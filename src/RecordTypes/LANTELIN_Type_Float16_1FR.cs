/*
 * Decodes a 16-bit count and a flag byte at position + 2. Flag 0 shows the count divided by ten
 * with one decimal (503 gives "50.3"), flag 1 shows "---", flag 2 shows "DC" and any other flag
 * gives "NA".
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes
{
    class LANTELIN_Type_Float16_1FR : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte valOrInf = data[position + 2];
            float floatVal = (float)value / (float)10;
            string decOper = "NA";
            if (valOrInf == 0x01) {
                decOper = "---";
            }
            else if (valOrInf == 0x00) {
                decOper = floatVal.ToString("F1") ?? "";
            }
            else if (valOrInf == 0x02)
                decOper = "DC";
            return decOper;
        }

    	public int len = 3;
    }
}
