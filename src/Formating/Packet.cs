/*
 * Builds and parses frames of a text protocol in which every field after the start byte is carried
 * as ASCII hex characters. The two typed constructors build outgoing packets: they fill the
 * fields, compute the checksum over them, and only then add the CR LF end. The byte-array
 * constructor slices an incoming packet at fixed offsets and keeps the variable-length middle as
 * data or acknowledge, depending on the command letter. getBytes and getBinaryBytes write the same
 * field order, the latter decoding the hex fields back to raw bytes, and the static helpers
 * convert between raw bytes and hex text.
 */
using System;
using System.Linq;
using NLog;
using System.Text;

namespace PelviRen.Formating
{
    public class Packet
    {
        /// <summary>
        /// Each member's value is the ASCII letter sent as the single command byte, e.g. Read goes
        /// out as 0x52.
        /// </summary>
        public enum PacketType
        { 
            Read = 'R',
            ReadResponse = 'X',
            Write = 'W',
            WriteResponse = 'Y'
            

        }

        public enum PacketVerification
        {
            Ack = 'A',
            Nack = 'N'
        }

        /// <summary>
        /// Start is the first byte of every frame and EndCR, EndLF are the last two; IsStartEnd
        /// checks exactly these three bytes.
        /// </summary>
        public enum PacketFields
        {
            Start = 'S',
            EndCR = 0x0d,
            EndLF = 0x0a
        }


        public enum DataType
        {
            RAW,
            Serial,
            Date,
            Time,
            Firmware,
            Float,
            TotalRecNum
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// data and acknowledge share the variable-length region between type and checksum; the
        /// constructors set at most one of them, and the checksum and every serializer prefer data
        /// when both are non-null.
        /// </summary>
        private byte[] data;
        private byte[] acknowledge;
       

        /// <summary>
        /// These widths give a 22-byte header (1+8+1+8+4) and a 6-byte trailer (4 checksum + 2
        /// end), and the parsing constructor and extract methods use them as offsets.
        /// </summary>
        private byte[] start = new byte[1];
        /// <summary>
        /// Outgoing packets keep this default of eight ASCII 'F' characters; only the parsing
        /// constructor overwrites it.
        /// </summary>
        private byte[] id = new byte[8] { (byte)'F', (byte)'F', (byte)'F', (byte)'F', (byte)'F', (byte)'F', (byte)'F', (byte)'F'  };
        private byte[] command = new byte[1];
        private byte[] address = new byte[8];
        private byte[] type = new byte[4];
        private byte[] checksum = new byte[4];
        private byte[] end = new byte[2];
        // End is 0x0D0A as '\r\n'        


        public Packet(PacketType packetType, byte[] adr, byte[] dataType, byte[] secondArg)
        {
            // Start character is S
            start[0] = (byte)PacketFields.Start;
            // Command for writing is W
            command[0] = (byte)packetType;           
            // Only the first 8 address bytes and 4 type bytes are taken; a shorter array makes
            // Array.Copy throw, a longer one is cut.
            Array.Copy(adr, 0 , address, 0, address.Length);            
            Array.Copy(dataType, 0, type, 0, type.Length);
            // Only Write is accepted here; any other command is logged and then thrown out, so
            // Read packets must use the three-argument constructor.
            if (command[0] == (byte)PacketType.Write)
            {
                data = new byte[secondArg.Length];
                Array.Copy(secondArg, 0, data, 0, data.Length);
            }
            else
            {
                logger.Fatal("Wrong PacketType: 0x" + BitConverter.ToString(command));
                throw new NotImplementedException();
            }

            // Must run after data is set, because the checksum sums the data bytes; end is outside
            // the checksum, so setting it afterwards is fine.
            insertChecksum();

            end[0] = (byte)PacketFields.EndCR;
            end[1] = (byte)PacketFields.EndLF;

            var txBytes = getBytes();
            // The ASCII view leaves out the last two bytes so the CR LF does not break the log
            // line.
            logger.Debug("Created TX packet: " + BitConverter.ToString(txBytes) + " ASCII: " + Encoding.ASCII.GetString(txBytes, 0, txBytes.Length - 2));
        }

        public Packet(PacketType packetType, byte[] adr, byte[] dataType)
        {
            // Start character is S
            start[0] = (byte)PacketFields.Start;
            // Command for reading is R
            command[0] = (byte)packetType;            
            Array.Copy(adr, 0, address, 0, address.Length);            
            // Only Read is accepted; no data is stored, so the checksum covers the 22 header bytes
            // alone.
            if (command[0] == (byte)PacketType.Read)
            {                
                Array.Copy(dataType, 0, type, 0, type.Length);
            }
            else
            {
                logger.Fatal("Wrong PacketType: 0x" + BitConverter.ToString(command));
                throw new NotImplementedException();
            }

            insertChecksum();

            end[0] = (byte)PacketFields.EndCR;
            end[1] = (byte)PacketFields.EndLF;

            var txBytes = getBytes();
            logger.Debug("Created TX packet: " + BitConverter.ToString(txBytes) + " ASCII: " + Encoding.ASCII.GetString(txBytes, 0, txBytes.Length - 2));
        }

        /// <summary>
        /// Slices a received frame at fixed offsets: start at 0, id at 1, command at 9, address at
        /// 10 and type at 18, with the checksum in the 4 bytes before the last 2. A frame shorter
        /// than 22 bytes makes the copies throw, and no content check happens here, so callers use
        /// IsStartEnd and checkChecksum afterwards.
        /// </summary>
        public Packet (byte[] packet)
        {
            // Copy bytes of given packet to our list
            Array.Copy(packet, 0 , start, 0, start.Length);
            Array.Copy(packet, start.Length, id, 0, id.Length);
            Array.Copy(packet, start.Length + id.Length,  command, 0 , command.Length);
            Array.Copy(packet, start.Length + id.Length +  command.Length, address, 0 , address.Length);
            Array.Copy(packet, start.Length + id.Length +  command.Length + address.Length, type, 0, type.Length);
            // Checksum and end are read from the tail, so the middle can be any length; a 32-byte
            // frame leaves 32 - 28 = 4 bytes for data or acknowledge.
            Array.Copy(packet, packet.Length - checksum.Length - end.Length, checksum, 0, checksum.Length);
            Array.Copy(packet, packet.Length - end.Length, end, 0, end.Length);

            if (command[0] == (byte)PacketType.ReadResponse)
            {
                extractData(packet);
            }
            else if(command[0] == (byte)PacketType.WriteResponse)
            {
                extractAcknowledge(packet);
            }
            else
            {
                // An unknown command is only logged, not thrown; data and acknowledge stay null,
                // so the checksum and getBytes cover header, checksum and end only.
                logger.Fatal("Wrong PacketType: 0x" + BitConverter.ToString(command));
            }

            logger.Debug("Created RX packet: " + BitConverter.ToString(packet) + " ASCII: " + Encoding.ASCII.GetString(packet, 0, packet.Length - 2));
        }
        
        public void extractData (byte[] Packet)
        {
            // The middle length is the total minus the 22 header and 6 trailer bytes; a frame
            // shorter than 28 bytes gives a negative length, and the array allocation then throws.
            int DataLength = Packet.Length - start.Length - id.Length - command.Length - address.Length - type.Length - checksum.Length - end.Length;
            data = new byte[DataLength];
            Array.Copy(Packet, start.Length + id.Length + command.Length + address.Length + type.Length, data, 0, DataLength);
        }

        public void extractAcknowledge (byte[] Packet)
        {
            // Same slicing as extractData, but the region is stored as acknowledge.
            int DataLength = Packet.Length - start.Length - id.Length - command.Length - address.Length - type.Length - checksum.Length - end.Length;
            acknowledge = new byte[DataLength];
            Array.Copy(Packet, start.Length + id.Length + command.Length + address.Length + type.Length, acknowledge, 0, DataLength);
        }


        public bool IsCommand (PacketType packetType)
        {
            bool isCommand = command[0] == (byte)packetType;
            return isCommand;
        }

        public bool IsStartEnd ()
        {
            bool IsOk = start[0] == (byte)PacketFields.Start && end[0] == (byte)PacketFields.EndCR && end[1] == (byte)PacketFields.EndLF;
            return IsOk;
        }


        /// <summary>
        /// Calculate checksum according documentation for Packet communication (8.3.5.1)
        /// </summary>
        public byte[] calcChecksum ()
        {
            // Adds every byte of start, id, command, address, type and the data (or acknowledge)
            // region as unsigned values; the checksum and end fields are not included.
            int sum = 0;
            for (int i = 0; i < start.Length; i++)
            {
                sum += start.ElementAt(i);
            }
            for (int i = 0; i < id.Length; i++)
            {
                sum += id.ElementAt(i);
            }
            for (int i = 0; i < command.Length; i ++)
            {
                sum += command.ElementAt(i);
            }
            for (int i = 0; i < address.Length; i ++)
            {
                sum += address.ElementAt(i);
            }
            for (int i = 0; i < type.Length; i ++)
            {
                sum += type.ElementAt(i);
            }
            if (data != null)
            {                
                for (int i = 0; i < data.Length; i ++)
                {
                    sum += data.ElementAt(i);
                }
            }else if (acknowledge != null)
            {                
                for (int i = 0; i < acknowledge.Length; i ++)
                {
                    sum += acknowledge.ElementAt(i);
                }
            }


            // The cast keeps the low 16 bits, and BitConverter emits them in machine byte order;
            // on a little-endian machine a sum of 0x1234 gives {0x34, 0x12}, which the next line
            // turns into ASCII "3412".
            var x = BitConverter.GetBytes((short)sum);  
            
            return HexNibbleToAsciiByte(x);
        }

        public void insertChecksum ()
        {
            // Copies the 4 ASCII checksum characters into the field; data must already be set for
            // the value to cover it.
            Array.Copy(calcChecksum(), checksum, checksum.Length);
        }

        public bool checkChecksum()
        {
            bool isOk = true;
            // Recomputes from the current fields and compares all 4 characters with the stored
            // checksum, which for a parsed packet came from the wire.
            byte[] calcedChk = calcChecksum();
            for ( int i = 0; i < calcedChk.Length; i ++)
            {
                if (calcedChk[i] != checksum[i])
                {
                    isOk = false;
                    break;
                }
            }
            return isOk;
        }



        public byte[] calcLength()
        {
            // Half the data length as a 4-byte int in hex text: 10 data characters give 5, i.e.
            // "05000000" on a little-endian machine; throws when data is null.
            return HexNibbleToAsciiByte(BitConverter.GetBytes(data.Length / 2));
        }

        public byte[] getBytes ()
        {
            // Uses the same field order the parsing constructor reads, so a parsed frame with a
            // recognised command serializes back to the same bytes.
            byte[] rawPacket = start.Concat(id).Concat(command).Concat(address).Concat(type).ToArray();
            
            if (data != null)
            {
                rawPacket = rawPacket.Concat(data).ToArray();
            }
            else if (acknowledge != null)
            {
                rawPacket = rawPacket.Concat(acknowledge).ToArray();
            }


            rawPacket = rawPacket.Concat(checksum).Concat(end).ToArray();
            return rawPacket;
        }

        /// <summary>
        /// Bring content of packet into human readable form
        /// For debug purposes
        /// </summary>
        public override string ToString()
        {
            string DataString = "";
            DataString += "Start:" + BitConverter.ToString(start);
            DataString += " Cmd:" + BitConverter.ToString(command);
            DataString += " Addr:" + BitConverter.ToString(address);
            DataString += " Len:" + BitConverter.ToString(type);
            if (data != null)
            {
                DataString += " Data:" + BitConverter.ToString(data);
            }
            else if (acknowledge != null)
            {
                DataString += " Ack:" + BitConverter.ToString(acknowledge);
            }
            
            DataString += " Chks:" + BitConverter.ToString(checksum);
            DataString += " End:" + BitConverter.ToString(end);
            return DataString;

        }


        public byte[] getBinaryBytes ()
        {

            // Hex-text fields are decoded to raw bytes, which halves them: the default id
            // "FFFFFFFF" becomes four 0xFF bytes and the 4-character checksum becomes two bytes,
            // while start, command and end pass through unchanged.
            byte[] tmpId = AsciiByteToHexNibble(id);
            byte[] tmpAddr = AsciiByteToHexNibble(address);
            byte[] tmpType = AsciiByteToHexNibble(type);
            byte[] tmpChk = AsciiByteToHexNibble(checksum);

            byte[] rawPacket = start.Concat(tmpId).Concat(command).Concat(tmpAddr).Concat(tmpType).ToArray();

            if (data != null)
            {
                byte[] tmpData= AsciiByteToHexNibble(data);
                rawPacket = rawPacket.Concat(tmpData).ToArray();
            }
            else if (acknowledge != null)
            {
                // The acknowledge region is appended as received, without hex decoding.
                rawPacket = rawPacket.Concat(acknowledge).ToArray();
            }

            rawPacket = rawPacket.Concat(tmpChk).Concat(end).ToArray();
            return rawPacket;
        }

        /// <summary>
        /// Bring content of packet into human readable form
        /// For debug purposes
        /// </summary>
        public string binaryToString()
        {
            string DataString = "";
            DataString += "Start:" + BitConverter.ToString(start);
            DataString += " Cmd:" + BitConverter.ToString(command);
            // Like ToString, but address, type, data and checksum are decoded from hex text to raw
            // bytes, as getBinaryBytes does.
            DataString += " Addr:" + BitConverter.ToString(AsciiByteToHexNibble(address));
            DataString += " Len:" + BitConverter.ToString(AsciiByteToHexNibble(type));
            if (data != null)
            {
                DataString += " Data:" + BitConverter.ToString(AsciiByteToHexNibble(data));
            }
            else if (acknowledge != null)
            {
                DataString += " Ack:" + BitConverter.ToString(acknowledge);
            }

            DataString += " Chks:" + BitConverter.ToString(AsciiByteToHexNibble(checksum));
            DataString += " End:" + BitConverter.ToString(end);


            return DataString;

        }

        /// <summary>
        /// The getters return the internal arrays themselves, so a caller's changes alter this
        /// packet and any later checksum check.
        /// </summary>
        public byte[] getData ()
        {
            return data;
        }

        public byte[] getDataType ()
        {
            return type;
        }

        public byte[] getAddress ()
        {
            return address;
        }

        public byte[] getAcknowledge ()
        {
            return acknowledge;
        }



        /// <summary>
        /// Convert given byte array with data in HexNibble format
        /// to ASCII byte array
        /// </summary>
        /// <param name="input">Data to convert</param>
        public static byte[] HexNibbleToAsciiByte(byte[] input)
        {
            // BitConverter gives uppercase pairs joined by dashes, e.g. {0x1A, 0x2B} becomes
            // "1A-2B"; removing the dashes yields "1A2B", so the output is twice the input length.
            String s = BitConverter.ToString(input);
            s = s.Replace("-", String.Empty);
            return Encoding.ASCII.GetBytes(s);
        }


        /// <summary>
        /// Reverse of HexNibbleToAsciiByte: "1A2B" gives {0x1A, 0x2B}. An odd length or a non-hex
        /// character throws.
        /// </summary>
        public static byte[] AsciiByteToHexNibble(byte[] input)
        {
            // The input is read as ASCII first, so each input byte stands for one hex digit.
            string aux = System.Text.Encoding.ASCII.GetString(input);
            int length = aux.Length;
            byte[] output = new byte[length / 2];
            for (int j = 0; j < length; j += 2)
                output[j / 2] = Convert.ToByte(aux.Substring(j, 2), 16);
            return output;


        }



        public static byte[] HexStringToBytes(String source)
        {
            int NumberChars = source.Length;
            byte[] bytes = new byte[NumberChars / 2];
            // The bound length - 1 drops a trailing odd character instead of throwing, e.g. "ABC"
            // gives {0xAB}; an empty string gives an empty array.
            for (int i = 0; i < NumberChars-1; i += 2)
                bytes[i / 2] = Convert.ToByte(source.Substring(i, 2), 16);
            return bytes;
        }








    }
}
