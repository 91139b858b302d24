/*
 * Always shows a 16-bit count divided by ten with one decimal, adding ">" once the result reaches
 * 9.9. The byte at position + 2 is read and masked, but its value is then overwritten, so it never
 * affects the text; the array must still reach that index.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_NK_TEMP_PATCH : IfRecordType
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

            string decOper = "NA";

            string denom_string = "NA";
            decOper = "";
            denom_string = "";

            int divisor = 1;
            decPointInt = 1;
            for (int i = 0; i < decPointInt; i++)
                divisor *= 10;
            
            float floatVal = (float) value / (float) divisor;
            // A count of 99 gives ">9.9" and 98 gives "9.8", so the prefix starts exactly at a
            // count of 99.
            if (floatVal >= 9.9f)
                decOper = ">";

            return decOper + floatVal.ToString("F" + decPointInt.ToString()) + denom_string;
        }

    	public int len = 3;
    }
}
