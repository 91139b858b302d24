/*
 * Wraps a received byte frame and checks it as a write reply; building is unsupported, and every
 * create method throws.
 */
using System;

namespace PelviRen.Formating
{
    /// <summary>
    /// The instrument's reply to a write, carrying an acknowledgement instead of data.
    /// </summary>
    public class WriteResponseMsg : Message
    {
        public WriteResponseMsg(byte[] received)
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
            bool isCmd = m_packet.IsCommand(Packet.PacketType.WriteResponse);
            bool chkIsOk = m_packet.checkChecksum();

            // Unlike a read reply there is no data length check; framing, command and checksum
            // must all pass. All three checks run even when an earlier one fails.
            return startEndIsOk && isCmd && chkIsOk;
        }
    }
}
