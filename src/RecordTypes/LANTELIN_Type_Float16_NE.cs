/*
 * Scales a 16-bit count by a power of ten chosen by the low five bits of the byte at position + 2
 * and prints exactly that many decimals; the upper three bits are ignored, so no prefix or suffix
 * is ever added.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_NE : IfRecordType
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
            int divisor = 1;
            for (int i = 0; i < decPointInt; i++)
                divisor *= 10;
            float floatVal = (float)value / (float)divisor;
            // With zero decimals the value is truncated to an integer and printed without a
            // decimal point, while 1234 with byte 0x02 gives "12.34".
            if (decPointInt < 1) {
                int intVal = (int)floatVal;
                return intVal.ToString();
            }
            else
                return floatVal.ToString("F" + decPointInt.ToString());
        }

    	public int len = 3;
    }
}
