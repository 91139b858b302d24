using System;
using PelviRen.DataConversions;

namespace PelviRen.Formating
{
    /// <summary>
    /// One request or reply frame. Subclasses build or parse m_packet; the fields are read back
    /// here, decoded through the converter of the frame's data type.
    /// </summary>
    public abstract class Message
    {
        protected Packet m_packet;

        public abstract Packet.PacketType createRead(byte[] hexAddress, Packet.DataType type, int lenRAW);

        public abstract Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, byte[] hexData);

        public abstract Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, String strData);

        public abstract bool IsOk();

        /// <summary>
        /// The data field must be exactly as long as its type's field.
        /// </summary>
        public bool checkLengthOfData()
        {
            byte[] data = m_packet.getData();
            return data != null && data.Length == FactoryType.CreateType(GetDataType()).getFieldLength();
        }

        /// <summary>
        /// The whole frame as it goes on the wire.
        /// </summary>
        public byte[] GetBytes()
        {
            return m_packet.getBytes();
        }

        /// <summary>
        /// The address field decoded to its 4 binary bytes, in the order they were sent.
        /// </summary>
        public byte[] GetAddress()
        {
            return Packet.AsciiByteToHexNibble(m_packet.getAddress());
        }

        /// <summary>
        /// The type field's 16-bit code; RAW carries its length with bit 15 set.
        /// </summary>
        public int GetDataType()
        {
            return BitConverter.ToUInt16(Packet.AsciiByteToHexNibble(m_packet.getDataType()), 0);
        }

        public object GetRealData()
        {
            return FactoryType.CreateType(GetDataType()).getRealData(m_packet.getData());
        }

        public string GetRealDataToString()
        {
            return FactoryType.CreateType(GetDataType()).ToStringRealData(m_packet.getData());
        }

        public bool IsAcknowledged()
        {
            byte[] ack = m_packet.getAcknowledge();
            return ack != null && ack.Length > 0 && ack[0] == (byte)Packet.PacketVerification.Ack;
        }

        /// <summary>
        /// RAW text carries two hex characters a byte, so its length sets the field length.
        /// </summary>
        public bool checkPattern(Packet.DataType type, string data)
        {
            return FactoryType.CreateType(type, (data ?? "").Length / 2).checkStringPattern(data);
        }

        public bool checkMinMax(Packet.DataType type, string data, string min, string max)
        {
            return FactoryType.CreateType(type, (data ?? "").Length / 2).checkMinMax(data, min, max);
        }

        /// <summary>
        /// The data field as received, still ASCII hex.
        /// </summary>
        public byte[] GetAsciiData()
        {
            return m_packet.getData();
        }

        public byte[] GetAck()
        {
            return m_packet.getAcknowledge();
        }
    }
}
