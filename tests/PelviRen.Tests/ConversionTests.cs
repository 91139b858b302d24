/*
 * Checks the field encoders against fixed examples. Each value is written as ASCII hex text,
 * decoded again through a reader picked from the written type field, and tested against WriteMsg's
 * pattern and range rules. xUnit builds a new instance per test, so the constructor resets the
 * culture to invariant before each one, and the comma-culture test cannot leak into the others.
 */
using System.Globalization;
using System.Text;
using System.Threading;
using PelviRen.DataConversions;
using PelviRen.Formating;
using Xunit;

namespace PelviRen.Tests
{
    public class ConversionTests
    {
        public ConversionTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Theory]
        [InlineData(Packet.DataType.Float, "-1.25", "0000A0BF")]
        [InlineData(Packet.DataType.Date, "15.3.2024", "6F30")]
        [InlineData(Packet.DataType.Time, "13:45:30", "ADF50000")]
        [InlineData(Packet.DataType.Serial, "-2", "FEFFFFFF")]
        [InlineData(Packet.DataType.Firmware, "1.23", "1.23")]
        [InlineData(Packet.DataType.TotalRecNum, "513", "0102")]
        [InlineData(Packet.DataType.RAW, "0A1B", "0A1B")]
        public void ValueIsWrittenAndReadBack(Packet.DataType type, string text, string field)
        {
            // The length argument is half the text's characters, which is the byte count of RAW's
            // hex text: 0A1B gives 2.
            IfType writer = FactoryType.CreateType(type, text.Length / 2);
            byte[] data = writer.setFieldData(text);
            // Multi-byte numbers come out low byte first: 513 is 0x0201 and is written 0102, and
            // -2 is written FEFFFFFF.
            Assert.Equal(field, Encoding.ASCII.GetString(data));
            Assert.Equal(writer.getFieldLength(), data.Length);

            // The reader is chosen from the type field, as a reply is decoded.
            byte[] typeField = Packet.AsciiByteToHexNibble(writer.setFieldType());
            // << binds tighter than |, so the second type byte forms the high half of the code.
            IfType reader = FactoryType.CreateType(typeField[0] | typeField[1] << 8);
            Assert.Equal(text, reader.ToStringRealData(data));
        }

        [Theory]
        [InlineData(Packet.DataType.Date, "31.12.2024", true)]
        [InlineData(Packet.DataType.Date, "31.12.20245", false)]
        [InlineData(Packet.DataType.Time, "24:00:00", false)]
        [InlineData(Packet.DataType.Float, "1.", false)]
        [InlineData(Packet.DataType.Serial, "5a", false)]
        [InlineData(Packet.DataType.TotalRecNum, "-1", false)]
        [InlineData(Packet.DataType.RAW, "0a1B", true)]
        [InlineData(Packet.DataType.RAW, "0A1", false)]
        [InlineData(Packet.DataType.Float, "", false)]
        [InlineData(Packet.DataType.RAW, null, false)]
        public void PatternIsChecked(Packet.DataType type, string text, bool expected)
        {
            // Odd-length or empty text fails, as do null, a five-digit year and an hour of 24; RAW
            // accepts lowercase hex.
            Assert.Equal(expected, new WriteMsg().checkPattern(type, text));
        }

        [Fact]
        public void FloatTakesItsPointUnderACommaCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // A German culture uses a comma as decimal separator, yet 1.5 must still encode as 1.5
            // and fall inside 0.5 to 2.
            Assert.Equal("0000C03F", Encoding.ASCII.GetString(FactoryType.CreateType(Packet.DataType.Float, 0).setFieldData("1.5")));
            Assert.True(new WriteMsg().checkMinMax(Packet.DataType.Float, "1.5", "0.5", "2"));
        }

        [Theory]
        [InlineData(Packet.DataType.Float, "10", "0", "10", true)]
        [InlineData(Packet.DataType.Float, "10.5", "", "", true)]
        [InlineData(Packet.DataType.Float, "1", "", "10", false)]
        [InlineData(Packet.DataType.Date, "1.1.2024", "1.1.2024", "1.1.2025", false)]
        [InlineData(Packet.DataType.Time, "12:00:00", "08:00:00", "11:59:59", false)]
        [InlineData(Packet.DataType.TotalRecNum, "70000", "0", "65535", false)]
        [InlineData(Packet.DataType.RAW, "0F", "10", "FF", false)]
        public void RangeIsChecked(Packet.DataType type, string text, string min, string max, bool expected)
        {
            // Bounds are inclusive (10 lies within 0 to 10) and empty bounds set no limit; RAW
            // bounds compare as hex, so 0F is below 10.
            Assert.Equal(expected, new WriteMsg().checkMinMax(type, text, min, max));
        }
    }
}
