/*
 * Decodes a 16-bit count and a format byte at position + 2. Bits 0 and 1 give zero to three
 * decimals, bit 7 adds a ">" prefix, and bits 5 and 6 pick a suffix appended after the number.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_U : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte decPoint = data[position + 2];
            uint decPointInt = 0;
            byte dPimask = 0x03;
            decPointInt = (uint)decPoint & dPimask;

            uint limit_flag = 0;
            byte limitmask = 0x80;
            limit_flag = ((uint)decPoint & limitmask) >> 7;

            string decOper = "NA";
            string denom_string = "NA";
            byte denomOpermask = 0x60;
            uint denomOper = ((uint) decPoint & denomOpermask) >> 5;

            int denomInt = 1;
            for (int i = 0; i < decPointInt; i++)
                denomInt *= 10;

            if (limit_flag == 1)
                decOper = ">";
            else if (limit_flag == 0)
                decOper = "";

            // Unit code 1 appends the literal words "no unit prefix", 2 appends "k", 3 appends "M"
            // and 0 appends nothing; for example, 2345 with byte 0xC2 gives ">23.45k".
            if (denomOper == 1)
                denom_string = "no unit prefix";
            else if (denomOper == 2)
                denom_string = "k";
            else if (denomOper == 3)
                denom_string = "M";
            else
                denom_string = "";
            
            float floatVal = (float)value / (float)denomInt;
            return decOper + floatVal.ToString("F" + decPointInt.ToString()) + denom_string;
    	}

    	public int len = 3;
    }
}
