/*
 * Wraps a received byte frame in a Packet and validates it as a read reply. The create methods
 * only satisfy the Message base and always throw NotImplementedException, so this type is for
 * parsing only.
 */
using System;

namespace PelviRen.Formating
{
    /// <summary>
    /// The instrument's reply to a read: the frame is parsed, never built.
    /// </summary>
    public class ReadResponseMsg : Message
    {
        public ReadResponseMsg(byte[] received)
        {
            m_packet = new Packet(received);
        }

        override public Packet.PacketType createRead(byte[] hexAddress, Packet.DataType type, int len)
        {
            throw new NotImplementedException();
        }

        override public Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, byte[] hexData)
        {
            throw new NotImplementedException();
        }

        override public Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, String strData)
        {
            throw new NotImplementedException();
        }

        public override bool IsOk()
        {
            bool startEndIsOk = m_packet.IsStartEnd();
            bool isCmd = m_packet.IsCommand(Packet.PacketType.ReadResponse);
            bool chkIsOk = m_packet.checkChecksum();
            // The length check runs only when the command is a read reply, so a frame of another
            // command never reaches checkLengthOfData.
            bool lengthIsOk = isCmd && checkLengthOfData();

            return startEndIsOk && isCmd && chkIsOk && lengthIsOk;
        }
    }
}
