/*
 * Decodes the single byte at position into a continuity subfunction label by comparing it with the
 * ordinals of the Type enum; any byte outside 0 to 4 gives "NA".
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_ContSubfunction : IfRecordType
    {
    	/// <summary>
    	/// Members take implicit values 0 to 4 in declaration order, and the stored byte is matched
    	/// against those numbers, so reordering or inserting a member changes which label a stored
    	/// byte gets.
    	/// </summary>
    	public enum Type
        {
            OPT_CONT,
            OPT_LOWOHM,
            OPT_LOWRP,
            OPT_LOWRPM,
            OPT_LOWRPMONCE,
        }
        
        public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            byte typeVal = data[position];
            string retVal = "NA";
            switch (typeVal) {
                case (byte)Type.OPT_CONT:
                    retVal = "Cont";
                    break;
                case (byte)Type.OPT_LOWOHM:
                    retVal = "LowΩ";
                    break;
                case (byte)Type.OPT_LOWRP:
                    retVal = "LowΩ - Continuous meas. positive pol.";
                    break;
                case (byte)Type.OPT_LOWRPM:
                    retVal = "LowΩ - Continuous meas. both pol.";
                    break;
                case (byte)Type.OPT_LOWRPMONCE:
                    retVal = "LowΩ - One shot meas. both pol.";
                    break;
                default:
                    break;
            }

            return retVal;
    	}

    	/// <summary>
    	/// len = 1 matches the one byte read at position.
    	/// </summary>
    	public int len = 1;
    }
}
