using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_NK : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	/// <summary>
    	/// Flags byte: bit 7 means over-range ("&gt;"), bit 5 appends "k", and bits 0-4 give the
    	/// decimal count.
    	/// </summary>
    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte decPoint = data[position + 2];
            uint decPointInt = 0;
            byte dPimask = 0x1f;
            decPointInt = (uint)decPoint & dPimask;

            uint minus = 0;
            byte minmask = 0x80;
            minus = ((uint)decPoint & minmask) >> 7;

            string decOper = "NA";

            uint denomOper = 0;
            byte denomOpermask = 0x20;
            denomOper = ((uint)decPoint & denomOpermask) >> 5;

            string minus_string = "NA";

            if (minus == 1)
                decOper = ">";
            else if (minus == 0)
                decOper = "";

            if (denomOper == 1)
                minus_string = "k";
            else if (denomOper == 0)
                minus_string = "";

            int maskEntry = 1;
            // Counts above 9 overflow the int divisor.
            for (int i = 0; i < decPointInt; i++) {
                maskEntry *= 10;
            }

            float floatVal = (float)value / (float)maskEntry;
            // Zero decimals print an integer, so 1500 with the k bit gives "1500k".
            if (decPointInt < 1) {
                int intVal = (int)floatVal;
                return decOper + intVal.ToString() + minus_string;
            }

            // Example: 1234 with flags 0x82 gives ">12.34".
            return decOper + floatVal.ToString("F" + decPointInt.ToString()) + minus_string;
        }

    	public int len = 3;
    }
}
