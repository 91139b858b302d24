/*
 * Maps the byte at position to one of four RCD event-type labels by the ordinal of the Type enum
 * (0 to 3); other bytes give "NA", and the BitArray overload is not supported.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    class LANTELIN_Type_RCD_EvType : IfRecordType
    {
    	/// <summary>
    	/// Values are implicit and follow declaration order, so a byte of 2 reads as "RDC-MD 6mA
    	/// DC"; moving a member changes how stored bytes are labelled.
    	/// </summary>
    	public enum Type
        {
            OPT_RDCMD30mAAC,
            OPT_RDCPD30mAAC,
            OPT_RDCMD6mADC,
            OPT_RDCPD6mADC,
        }
    	public string ToStringRealData(BitArray data, int position, string min, string max) {
    		throw new NotSupportedException();
    	}

    	public string ToStringRealData(byte[] data, int position, string min, string max) {
            byte value = data[position];
            string retVal = "NA";
             switch (value) {
                case (byte)Type.OPT_RDCMD30mAAC:
                    retVal = "RDC-MD 30mA AC";
                    break;
                case (byte)Type.OPT_RDCPD30mAAC:
                    retVal = "RDC-PD 30mA AC";
                    break;
                case (byte)Type.OPT_RDCMD6mADC:
                    retVal = "RDC-MD 6mA DC";
                    break;
                case (byte)Type.OPT_RDCPD6mADC:
                    retVal = "RDC-PD 6mA DC";
                    break;
                default:
                    break;
            }

            return retVal;
    	}

    	public int len = 1;
    }
}
