/*
 * Reads three bytes at position: a 16-bit count in platform byte order, then a format byte. It
 * returns the count divided by ten as text, and any format byte other than 0, 1 or 2 gives "NA".
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_Float16_01 : IfRecordType
    {
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            UInt16 value = BitConverter.ToUInt16(data, position);
            byte decPoint = data[position + 2];
            float val = (float)value;
            int valInt = (int)val;
            string retVal = "NA";
            // 1 decimal
            if (decPoint == 0x01) {
                return (val / 10.0f).ToString("F1");
            }
            //0 decimals
            else if (decPoint == 0x00) {
                return (valInt / 10).ToString();
            }
            else if (decPoint == 0x02) {
                retVal = ">";
                if (valInt >= 1000) {
                    return retVal + (valInt / 10).ToString();
                } else {
                    return retVal + (val / 10.0f).ToString("F1");
                }
            }


            return retVal;
    	}

    	public int len = 3;
    }
}
