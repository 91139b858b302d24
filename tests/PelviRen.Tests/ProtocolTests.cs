/*
 * Checks how requests to the instrument are framed and how its replies are checked. ReadMsg and
 * WriteMsg build ASCII frames, and Sender builds binary frames. LantelinCommunication.Instance is
 * one shared object. Each test sets snd and next_message to the pending request, then hands a
 * reply built by Frames.Reply to DataReceived. DataReceived accepts the reply or refuses it and,
 * on success, fills rcv. Because that state is shared, every test sets up its own pending request
 * first.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using PelviRen.Communication;
using PelviRen.Formating;
using Xunit;

namespace PelviRen.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// Every test instance gets the same singleton, so snd, next_message and rcv carry over
        /// from earlier tests.
        /// </summary>
        private readonly LantelinCommunication com = LantelinCommunication.Instance;

        [Fact]
        public void ReadRequestHasTheFrameBytes()
        {
            var msg = new ReadMsg();
            // The address is 0x0120, the data type is Float, and the length is 0 because a float
            // has a fixed size.
            Assert.Equal(Packet.PacketType.Read, msg.createRead(BitConverter.GetBytes(0x0120), Packet.DataType.Float, 0));

            // The frame is "S", "FFFFFFFF", the kind "R", then the address 0x0120 as 20010000 (low
            // byte first), then the type 0500, then the closing characters and CRLF.
            Assert.Equal("SFFFFFFFFR2001000005001D05\r\n", Encoding.ASCII.GetString(msg.GetBytes()));
            Assert.True(msg.IsOk());
        }

        [Fact]
        public void ReadReplyIsAcceptedAndDecoded()
        {
            com.snd = new ReadMsg();
            com.next_message = com.snd.createRead(BitConverter.GetBytes(0x0120), Packet.DataType.Float, 0);

            // 1.5f is 00 00 C0 3F in memory.
            Assert.True(com.DataReceived(Frames.Reply('X', "20010000", "0500", "0000C03F")));
            // GetRealData returns a float for a Float read.
            Assert.Equal(1.5f, com.rcv.GetRealData());
            // The reply address is decoded back to the requested 0x0120.
            Assert.Equal(0x0120, BitConverter.ToInt32(com.rcv.GetAddress(), 0));
        }

        [Fact]
        public void RawReadReplyGivesTheBytes()
        {
            com.snd = new ReadMsg();
            com.next_message = com.snd.createRead(BitConverter.GetBytes(0x40), Packet.DataType.RAW, 2);

            // RAW of 2 bytes is type 0x8002, sent low byte first.
            Assert.True(com.DataReceived(Frames.Reply('X', "40000000", "0280", "7900")));
            // A RAW read returns the data bytes unchanged.
            Assert.Equal(new byte[] { 0x79, 0x00 }, (byte[])com.rcv.GetRealData());
        }

        [Theory]
        [InlineData(1, "20010000", "0500", "0000C03F")] // checksum off by one
        [InlineData(0, "21010000", "0500", "0000C03F")] // another address
        [InlineData(0, "20010000", "0100", "0000C03F")] // another type
        [InlineData(0, "20010000", "0500", "0000C0")]   // data shorter than a float
        public void WrongReadReplyIsRefused(int checksumError, string address, string type, string data)
        {
            com.snd = new ReadMsg();
            com.next_message = com.snd.createRead(BitConverter.GetBytes(0x0120), Packet.DataType.Float, 0);

            // Any one mismatch with the pending read is enough to refuse the reply.
            Assert.False(com.DataReceived(Frames.Reply('X', address, type, data, checksumError)));
        }

        [Fact]
        public void WriteIsBuiltAndItsAcknowledgedReplyAccepted()
        {
            com.snd = new WriteMsg();
            com.next_message = com.snd.createWrite(BitConverter.GetBytes(0x0200), Packet.DataType.Date, "15.3.2024");
            Assert.Equal(Packet.PacketType.Write, com.next_message);
            // 15.3.2024 packs to 0x306F, low byte first.
            Assert.StartsWith("SFFFFFFFFW0002000002006F30", Encoding.ASCII.GetString(com.snd.GetBytes()));
            Assert.True(com.snd.IsOk());

            // Write replies are kind 'Y' carrying a single character. "A" is acknowledged and "N"
            // is not.
            Assert.True(com.DataReceived(Frames.Reply('Y', "00020000", "0200", "A")));
            Assert.True(com.rcv.IsAcknowledged());

            // A refused write still counts as a valid reply, so DataReceived is true and only
            // IsAcknowledged is false.
            Assert.True(com.DataReceived(Frames.Reply('Y', "00020000", "0200", "N")));
            Assert.False(com.rcv.IsAcknowledged());
        }

        [Fact]
        public void BinaryFramesPutTheAddressHighByteFirst()
        {
            var sender = new Sender();
            byte[] address = BitConverter.GetBytes(0x01020304);

            sender.createRead(address, Packet.DataType.Float, 0);
            // In binary frames the address is written high byte first as 01-02-03-04, unlike the
            // ASCII frames.
            Assert.Equal("01-52-05-01-02-03-04-00-00-00-5A-03", BitConverter.ToString(sender.GetBytes()));
            // RAW adds its length byte after the address.
            sender.createRead(address, Packet.DataType.RAW, 16);
            Assert.Equal("01-52-00-01-02-03-04-10-00-00-00-58-03", BitConverter.ToString(sender.GetBytes()));
            // Hex text in either case.
            sender.createWrite(address, Packet.DataType.Serial, "12ab");
            // "12ab" is read as hex and gives the bytes 12 and AB.
            Assert.Equal("01-57-01-01-02-03-04-12-AB-01-03", BitConverter.ToString(sender.GetBytes()));
            // A float is written with its point under a comma culture too.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            sender.createWrite(address, Packet.DataType.Float, "1.5");
            Assert.Equal("01-57-05-01-02-03-04-00-00-C0-3F-01-03", BitConverter.ToString(sender.GetBytes()));
        }

        [Fact]
        public void ReplyOfAnotherKindIsRefused()
        {
            com.snd = new ReadMsg();
            com.next_message = com.snd.createRead(BitConverter.GetBytes(0x0120), Packet.DataType.Float, 0);

            // A 'Y' write reply cannot answer a pending read.
            Assert.False(com.DataReceived(Frames.Reply('Y', "20010000", "0500", "A")));
        }
    }
}
