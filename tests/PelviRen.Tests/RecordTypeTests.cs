/*
 * Checks FactoryRecordType.Interpret, which turns a field type, a byte array or BitArray, and a
 * position into text. Byte types read from the array index, bit-field types read from the bit
 * index, and an unknown code or the wrong kind of container gives empty text.
 */
using System.Collections;
using System.Globalization;
using System.Threading;
using PelviRen.RecordTypes;
using Xunit;

namespace PelviRen.Tests
{
    public class RecordTypeTests
    {
        public RecordTypeTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void ByteArrayTypeIsDecodedAtItsPosition()
        {
            // 1234 with flags 0x82: over range, two decimals.
            byte[] data = { 0xFF, 0xD2, 0x04, 0x82 };
            // Position 1 skips the leading 0xFF. D2 04 is 1234, and the 0x82 flags make it
            // ">12.34".
            Assert.Equal(">12.34", FactoryRecordType.Interpret(FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NK, data, 1, null, null));
            // Rotation is a one-byte code, whatever byte follows it.
            Assert.Equal("3-2-1", FactoryRecordType.Interpret(FactoryRecordType.DataRecType.LANTELIN_ROTATION, new byte[] { 0xFF, 2, 0x82 }, 1, null, null));
        }

        [Fact]
        public void BitFieldTypeIsDecodedAtItsBitPosition()
        {
            // At bit 3: the 9-bit value 300, then the sign 2 (">").
            int word = (300 | 2 << 9) << 3;
            var bits = new BitArray(new[] { (byte)word, (byte)(word >> 8) });
            Assert.Equal(">300", FactoryRecordType.Interpret(FactoryRecordType.DataRecType.MEAS_VAL_11, bits, 3, null, null));
        }

        [Fact]
        public void UnknownOrMismatchedCodeGivesEmptyText()
        {
            byte[] data = { 1, 2, 3 };
            // 999 is not a defined type.
            Assert.Equal("", FactoryRecordType.Interpret((FactoryRecordType.DataRecType)999, data, 0, null, null));
            // REC_NUM given a byte array, and LANTELIN_UINT8 given a BitArray, both give empty
            // text instead of a value.
            Assert.Equal("", FactoryRecordType.Interpret(FactoryRecordType.DataRecType.REC_NUM, data, 0, null, null));
            Assert.Equal("", FactoryRecordType.Interpret(FactoryRecordType.DataRecType.LANTELIN_UINT8, new BitArray(data), 0, null, null));
        }
    }
}
