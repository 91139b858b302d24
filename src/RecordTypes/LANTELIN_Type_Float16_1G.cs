/*
 * Shows a 16-bit count divided by ten with one decimal, prefixed by ">" when the byte at position
 * + 2 is 1 and by nothing when it is 0.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_1G : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte valOrInf = data[position + 2];
            // Any other flag value keeps "NA" as the prefix, so 123 with flag 5 becomes "NA12.3".
            string decOper = "NA";
            if (valOrInf == 0x01) {
                decOper = ">";
            }
            else if (valOrInf == 0x00) {
                decOper = "";
            }
            float floatVal = (float)value / (float)10;
            return decOper + floatVal.ToString("F1");
        }

    	public int len = 3;
    }
}
