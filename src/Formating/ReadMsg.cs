using System;
using PelviRen.DataConversions;

namespace PelviRen.Formating
{
    public class ReadMsg : Message
    {        

        /// <summary>
        /// Create Packet for reading
        /// </summary>
        /// <param name="hexAddress"> Address in hex format</param>
        /// <param name="type"> Type of filed</param>
        /// <param name="lenRAW"> If packet should be different that FX0510 then set different lenght</param>
        override public Packet.PacketType createRead(byte[] hexAddress, Packet.DataType type, int lenRAW)
        {            
            // The address arrives as binary and is sent as ASCII hex. For example, {0x00, 0x00,
            // 0x10, 0x20} becomes "00001020", and Packet uses the first 8 characters.
            byte[] tmpAddr = Packet.HexNibbleToAsciiByte(hexAddress);
            
            byte[] tmpType = DataConversions.FactoryType.CreateType(type, lenRAW).setFieldType();

            m_packet = new Packet(Packet.PacketType.Read, tmpAddr, tmpType);
            return Packet.PacketType.Read;
        }


        override public Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, byte[] hexData)
        {
            throw new NotImplementedException();
        }


        override public Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, String strData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Checks the frame this object built, so the expected command is Read.
        /// </summary>
        public override bool IsOk ()
        {
            bool startEndIsOk = m_packet.IsStartEnd();
            bool isCmd = m_packet.IsCommand(Formating.Packet.PacketType.Read);
            bool chkIsOk = m_packet.checkChecksum();          

            return startEndIsOk && isCmd && chkIsOk;
        }
    }
}
