/*
 * Wraps one received frame and reads fields at fixed positions: index 3 holds the packet type,
 * index 4 the data type, and the payload starts at index 5, shortened by cmd_bytes extra bytes.
 * The decoding helpers read the payload according to the data-type byte. Date and Time characters
 * are shifted down by 10 to undo the shift Sender applies. IsChecksumCorrect sums the frame bytes
 * through CalculateChecksum; for Read frames it first swaps two bytes of the stored frame in
 * place, which changes what later calls see.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelviRen.Formating
{
    public class Receiver
    {

        int cmd_bytes = 0;

        byte[] rcv_message;

        public Receiver(byte[] rcv_bytes, int total_bytes)
        {
            rcv_message = rcv_bytes;
            cmd_bytes = total_bytes;
        }

        public Packet.PacketType Precheck()
        {
            return (Packet.PacketType)rcv_message[3];
        }

        public byte[] GetData()
        {
            // Payload length is the frame length minus 6 fixed bytes and cmd_bytes. Example: a
            // 13-byte frame with cmd_bytes 0 gives 7 bytes copied from indexes 5 to 11; with
            // cmd_bytes 2 it gives 5 bytes from indexes 5 to 9.
            byte[] rcvData = new byte[rcv_message.Length - (1 + 1 + 1 + 1 + cmd_bytes + 1 + 1)];
            Array.Copy(rcv_message, 5, rcvData, 0, rcvData.Length);
            return rcvData;
        }

        /// <summary>
        /// Sums the bytes from index 1 on, leaving out the last two ("write" leaves out the last
        /// three), into an int and returns its four bytes in BitConverter's machine order; callers
        /// use element 0, the low byte on little-endian machines. Example: bytes 01 02 03 04 05
        /// with a non-write type sum to 02+03+04 = 9.
        /// </summary>
        public byte[] CalculateChecksum(byte[] cmdBytes, String type)
        {
            List<byte> bytes = new List<byte>();

            if (type == "write")
            {
                foreach (byte b in cmdBytes.Skip(1).Take(cmdBytes.Length - 3))
                    bytes.Add(b);
            }
            else
            {
                foreach (byte b in cmdBytes.Skip(1).Take(cmdBytes.Length - 2))
                    bytes.Add(b);
            }

            int sum = 0;
            bytes.ForEach(b => sum += b);
            byte[] HexValue = BitConverter.GetBytes(sum);
            return HexValue;
        }

        /// <summary>
        /// Only Read frames qualify. The payload is decoded as the data-type byte says, and a value
        /// that fails to decode throws instead of returning false. Firmware passes without
        /// decoding, and an unknown type returns false.
        /// </summary>
        public bool ReadingDataTypeCheck(byte[] data)
        {
            if (rcv_message[3] != (byte)Packet.PacketType.Read)
                return false;

            float _value;
            DateTime _Date;
            TimeSpan _Time;
            Int32 _IDNo;

            switch (rcv_message[4])
            {
                case (byte)Packet.DataType.Float: _value = BitConverter.ToSingle(data, 0); break;
                case (byte)Packet.DataType.Serial:
                case (byte)Packet.DataType.RAW: _IDNo = BitConverter.ToInt32(data, 0); break;
                // Each character is shifted down by 10 before parsing, reversing the +10 that
                // Sender adds; for example 0x3C becomes '2' (0x32).
                case (byte)Packet.DataType.Date: _Date = Convert.ToDateTime(Encoding.ASCII.GetString(Encoding.ASCII.GetString(data, 0, 8).Select(n => (byte)((byte)n - 10)).ToArray(), 0, 8)); break;
                case (byte)Packet.DataType.Time: _Time = TimeSpan.Parse(Encoding.ASCII.GetString(Encoding.ASCII.GetString(data, 0, 6).Select(n => (byte)((byte)n - 10)).ToArray(), 0, 6)); break;
                case (byte)Packet.DataType.Firmware: break;
                default: return false;
            }
            return true;
        }

        public string GetRealDataToString()
        {
            byte[] data = GetData();
            float _value;
            DateTime _Date;
            TimeSpan _Time;
            Int32 _IDNo;
            switch (rcv_message[4])
            {
                case (byte)Packet.DataType.Float: _value = BitConverter.ToSingle(data, 0); return _value.ToString();
                // Serial and RAW both show the 32-bit value as eight uppercase hex digits; a type
                // not listed returns null.
                case (byte)Packet.DataType.Serial: _IDNo = BitConverter.ToInt32(data, 0); return _IDNo.ToString("X8");
                case (byte)Packet.DataType.Date: _Date = Convert.ToDateTime(Encoding.ASCII.GetString(Encoding.ASCII.GetString(data, 0, 8).Select(n => (byte)((byte)n - 10)).ToArray(), 0, 8)); return _Date.ToString("dd.MM.yy");
                case (byte)Packet.DataType.Time: _Time = TimeSpan.Parse(Encoding.ASCII.GetString(Encoding.ASCII.GetString(data, 0, 6).Select(n => (byte)((byte)n - 10)).ToArray(), 0, 6)); return _Time.ToString();
                case (byte)Packet.DataType.Firmware: return Encoding.ASCII.GetString(data);
                case (byte)Packet.DataType.RAW: _IDNo = BitConverter.ToInt32(data, 0); return _IDNo.ToString("X8");
            }
            return null;
        }

        public bool IsChecksumCorrect()
        {
            if (rcv_message[3] == (byte)Packet.PacketType.Read)
            {
                // Swaps the bytes at Length-4 and Length-3 in place, so a second call swaps them
                // back.
                Array.Reverse(rcv_message, rcv_message.Length - 4, 2);
                byte[] checksumVal = CalculateChecksum(rcv_message.Skip(3).Take(rcv_message.Length - 3 - 2).ToArray(), "read");

                // The expected value is built from hex text, with byte Length-3 as the high byte
                // and the sum's low byte as the low byte. On a little-endian machine ToUInt16
                // reads that same high byte, so the test reduces to the sum's low byte equalling
                // the byte now at Length-4.
                return Convert.ToUInt16(BitConverter.ToString(rcv_message, rcv_message.Length - 3, 1) + BitConverter.ToString(checksumVal, 0, 1), 16) == BitConverter.ToUInt16(rcv_message, rcv_message.Length - 4);

            }
            else if (rcv_message[3] == (byte)Packet.PacketType.Write)
            {
                // For Write frames the sum covers indexes 4 through Length-3, and only its low
                // byte is compared with the byte at Length-2.
                byte[] checksumVal = CalculateChecksum(rcv_message.Skip(3).Take(rcv_message.Length - 3 - 1).ToArray(), "rcv");
                return (rcv_message[rcv_message.Length - 2] == checksumVal[0]);
            }
            return false;
        }

        public byte[] GetAsciiData()
        {
            // Same slice as GetData, returned in reverse byte order.
            byte[] rcvAscii = new byte[rcv_message.Length - (1 + 1 + 1 + 1 + cmd_bytes + 1 + 1)];
            Array.Copy(rcv_message, 5, rcvAscii, 0, rcvAscii.Length);
            Array.Reverse(rcvAscii);
            return rcvAscii;
        }

        public byte[] GetAck()
        {
            // The single byte just before the final one.
            return new byte[] { rcv_message[rcv_message.Length - 2] };
        }

    }
}
