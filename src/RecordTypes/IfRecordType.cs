using System.Collections;

namespace PelviRen.RecordTypes {
    /// <summary>
    /// Decoder of one stored record field. Older records are read as bit streams, LANTELIN
    /// records as byte arrays; a type supports one of the two and throws on the other.
    /// </summary>
    interface IfRecordType
    {
        string ToStringRealData(BitArray data, int position, string min, string max);

        string ToStringRealData(byte[] data, int position, string min, string max);
    }
}
