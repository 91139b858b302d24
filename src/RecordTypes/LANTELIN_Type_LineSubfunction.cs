/*
 * Turns the byte at position into a line-test subfunction name; only 0, 1 and 0x41 are known, and
 * anything else gives "NA".
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_LineSubfunction : IfRecordType
    {
    	/// <summary>
    	/// OPT_LINE and OPT_VOLTDROP take the implicit values 0 and 1, while OPT_LINELV is pinned
    	/// to 0x41, so reordering the first two swaps their meaning but leaves OPT_LINELV
    	/// unchanged.
    	/// </summary>
    	public enum Type
        {
            OPT_LINE,
            OPT_VOLTDROP,
            OPT_LINELV = 0x41,
        }
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            byte typeVal = data[position];
            string retVal = "NA";
            switch (typeVal) {
                case (byte)Type.OPT_LINE:
                    retVal = "Line";
                    break;
                case (byte)Type.OPT_VOLTDROP:
                    retVal = "Voltage drop";
                    break;
                case (byte)Type.OPT_LINELV:
                    retVal = "Line LV";
                    break;
                default:
                    break;
            }

            return retVal;
    	}

    	public int len = 1;
    }
}
