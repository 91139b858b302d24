/*
 * Builds request frames for the instrument. A frame holds a start byte, the packet type, the data
 * type, a four-byte address with its bytes reversed, an optional length or value, a checksum and
 * an end byte. createRead and createWrite each store the finished frame, which GetBytes returns,
 * and report the packet type they built. Read frames carry four checksum bytes while write frames
 * carry one, both produced by addCheckSum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PelviRen.Formating
{
    public class Sender
    {

        const int START_BYTE = 0x01;
        const int END_BYTE = 0x03;

        byte[] cmd_message;

        /// <summary>
        /// Null until createRead or createWrite has run.
        /// </summary>
        public byte[] GetBytes()
        {
            return cmd_message;
        }

        public Packet.PacketType createRead(byte[] addr, Packet.DataType type, int len)
        {
            byte len_byte = (byte)len;
            byte[] cmd = new byte[1] { START_BYTE };
            cmd = cmd.Concat(new byte[] { (byte)Packet.PacketType.Read }).ToArray();
            cmd = cmd.Concat(new byte[1] { (byte)type }).ToArray();
            cmd = cmd.Concat(addr).ToArray();
            // RAW reads append the requested length as one byte after the address; the cast keeps
            // only the low eight bits, so 300 becomes 44.
            if (type == Packet.DataType.RAW)
                cmd = cmd.Concat(new byte[1] { len_byte }).ToArray();
            // Reverses the four address bytes at indexes 3 to 6. For an address from
            // BitConverter.GetBytes on a little-endian machine, this puts the most significant
            // byte first: 0x12345678 arrives as 78 56 34 12 and leaves as 12 34 56 78.
            Array.Reverse(cmd, 3, 4);

            if (type == Packet.DataType.RAW)
                Array.Reverse(cmd, cmd.Length - 4, 1);
            // A plain read frame is 7 bytes at this point, so with the 4 checksum bytes and the
            // end byte it goes out as 12 bytes.
            cmd = addCheckSum(cmd, "read");
            cmd = cmd.Concat(new byte[1] { END_BYTE }).ToArray();

            cmd_message = cmd;
            return Packet.PacketType.Read;
        }


        /// <summary>
        /// Accepts any value for the six listed data types and rejects any other type; val is not
        /// examined.
        /// </summary>
        public bool checkPattern(Packet.DataType type, string val)
        {
            switch (type)
            {
                case Packet.DataType.Float:
                case Packet.DataType.Date:
                case Packet.DataType.Time:
                case Packet.DataType.Serial:
                case Packet.DataType.Firmware:
                case Packet.DataType.RAW:
                    return true;
            }
            return false;
        }



        public Packet.PacketType createWrite(byte[] addr, Packet.DataType type, string value)
        {
            byte[] cmd = new byte[1] { START_BYTE };
            cmd = cmd.Concat(new byte[] { (byte)Packet.PacketType.Write }).ToArray();
            cmd = cmd.Concat(new byte[1] { (byte)type }).ToArray();
            cmd = cmd.Concat(addr).ToArray();
            Array.Reverse(cmd, 3, 4);

            // RAW has no case here, so a RAW write frame carries no value bytes.
            switch (type)
            {
                case Packet.DataType.Float:
                    cmd = cmd.Concat(BitConverter.GetBytes(float.Parse(value, CultureInfo.InvariantCulture))).ToArray();
                    break;
                case Packet.DataType.Date:
                    int len = value.Length;
                    // Date sends only the characters before the first '.', each raised by 10; for
                    // "25.07.2018" just '2' and '5' go out, as 0x3C and 0x3F.
                    for (int i = 0; i < len; i++)
                        if (value[i] != '.')
                            cmd = cmd.Concat(new byte[1] { (byte)(value[i] + 10) }).ToArray();
                        else
                            break;
                    break;
                case Packet.DataType.Time:
                    // Time sends every character except ':', each raised by 10, so "12:27:05"
                    // gives six bytes.
                    for (int i = 0; i < value.Length; i++)
                        if (value[i] != ':')
                            cmd = cmd.Concat(new byte[1] { (byte)(value[i] + 10) }).ToArray();
                    break;
                case Packet.DataType.Serial:
                    // Serial text is read as hex digit pairs in order; an odd number of digits
                    // throws.
                    cmd = cmd.Concat(StringToByteArray(value)).ToArray();
                    break;
                case Packet.DataType.Firmware:
                    char[] values = value.ToCharArray(0,value.Length);
                    // Firmware text is sent last character first, each char cast to a byte.
                    for (int i = value.Length - 1; i >= 0; i--)
                        cmd = cmd.Concat(new byte[] {(byte)values[i] }).ToArray();
                    break;
            }

            cmd = addCheckSum(cmd, "write");
            cmd = cmd.Concat(new byte[1] { END_BYTE }).ToArray();

            cmd_message = cmd;
            return Packet.PacketType.Write;
        }

        //convert '123eab' to bytes
        static byte[] StringToByteArray(string hex)
        {
            if (hex.Length % 2 == 1)
                throw new Exception("The binary key cannot have an odd number of digits");
            byte[] arr = new byte[hex.Length >> 1];
            for (int i = 0; i < hex.Length >> 1; ++i)
                arr[i] = (byte)((GetHexVal(hex[i << 1]) << 4) + (GetHexVal(hex[(i << 1) + 1])));
            return arr;
        }
        /// <summary>
        /// Maps '0'-'9', 'A'-'F' and 'a'-'f'.
        /// </summary>
        static int GetHexVal(char hex)
        {
            int val = hex;
            // Subtracts 48 for digits, 55 for codes below 97 (uppercase letters) and 87 otherwise;
            // for example 'b' (98) gives 11 and 'F' (70) gives 15.
            int a = val - (val < 58 ? 48 : val < 97 ? 55 : 87);
            return a;
        }


        /// <summary>
        /// Write frames sum every byte after the start byte; read frames stop three bytes short of
        /// the end, so a 7-byte read frame sums indexes 1 to 4. The int sum is converted to bytes
        /// and reversed, which puts the most significant byte first on a little-endian machine.
        /// </summary>
        byte[] addCheckSum(byte[] cmdBytes, String type)
        {
            List<byte> bytes = new List<byte>();


            if (type == "write")
            {
                foreach (byte b in cmdBytes.Skip(1).Take(cmdBytes.Length - 1))
                    bytes.Add(b);
            }
            else
            {
                foreach (byte b in cmdBytes.Skip(1).Take(cmdBytes.Length - 3))
                    bytes.Add(b);
            }

            int sum = 0;
            bytes.ForEach(b => sum += b);
            byte[] checksum = BitConverter.GetBytes(sum);

            Array.Reverse(checksum);
            if (type == "read")
                return cmdBytes.Concat(checksum).ToArray();
            // Write frames get one byte, element 2 of the reversed array, which on little-endian
            // machines is bits 8–15 of the sum. Example: a sum of 0x0123 gives 00 00 01 23, so
            // 0x01 is appended.
            return cmdBytes.Concat(new byte[] { checksum[checksum.Length - 2] }).ToArray();
            
        }
    }
}
