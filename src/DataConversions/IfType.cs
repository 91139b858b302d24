namespace PelviRen.DataConversions
{
    /// <summary>
    /// Converter between a packet field (ASCII bytes) and its value for one data type.
    /// </summary>
    interface IfType
    {
        /// <summary>
        /// Length of the field in ASCII bytes.
        /// </summary>
        int getFieldLength();

        object getRealData(byte[] data);

        string ToStringRealData(byte[] data);

        /// <summary>
        /// The field bytes for a value typed as text.
        /// </summary>
        byte[] setFieldData(string strData);

        /// <summary>
        /// The type field bytes of this data type.
        /// </summary>
        byte[] setFieldType();

        bool checkStringPattern(string text);

        bool checkMinMax(string input, string min, string max);
    }
}
