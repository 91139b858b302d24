/*
 * Extracts a two-bit evaluation from one byte, taking the bit offset from the min argument, and
 * names it with LANTELIN_Eval, the same enum the status template selector switches on.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    public class LANTELIN_Type_Res_Eval : IfRecordType
    {
        public enum LANTELIN_Eval
        {
            NOTVALID,
            VALIDNOK,
            VALID,
            VALIDOK
        }
        public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

        

        public string ToStringRealData(byte[] data, int position, string min, string max) {
            byte value = data[position];

            // min must be a decimal number from 0 to 255, or Convert.ToByte throws; a null min
            // converts to 0. Example: byte 0xB4 with min "2" shifts to 45, masks to 1 and gives
            // "VALIDNOK".
            byte bits = Convert.ToByte(min);

            int realData = value >> bits;
            // Keeping two bits leaves a value from 0 to 3, so one of the four cases below always
            // matches.
            byte mask = 0x03;
            realData &= mask;
            string retVal = "NA";

            switch (realData) {
                case (int) LANTELIN_Eval.NOTVALID:
                    retVal = "NOTVALID";
                    break;
                case (int) LANTELIN_Eval.VALIDNOK:
                    retVal = "VALIDNOK";
                    break;
                case (int) LANTELIN_Eval.VALID:
                    retVal = "VALID";
                    break;
                case (int) LANTELIN_Eval.VALIDOK:
                    retVal = "VALIDOK";
                    break;
            }

            return retVal;
        }

    	public int len = 1;
    }
}
