/*
 * Builds Write packets into the inherited m_packet and checks them. Both createWrite overloads
 * hex-encode the raw address and get the 4-byte type field from the object FactoryType creates.
 * They differ in how the data field is made: one hex-encodes raw bytes, the other lets the type
 * object convert a string. createRead is not supported here.
 */
using System;
using PelviRen.DataConversions;

namespace PelviRen.Formating
{
    public class WriteMsg : Message
    {
        /// <param name="hexAddress"> In hex format</param>
        override public Packet.PacketType createRead(byte[] hexAddress, Packet.DataType type, int len)
        {
            throw new NotImplementedException();
        }


        override public Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, byte[] hexData)
        {
            byte[] tmpAddr = Packet.HexNibbleToAsciiByte(hexAddress);
            byte[] tmpData = Packet.HexNibbleToAsciiByte(hexData);
            // The length passed is the raw byte count, before hex encoding doubles it.
            byte[] tmpType = DataConversions.FactoryType.CreateType(type, hexData.Length).setFieldType();

            m_packet = new Packet(Packet.PacketType.Write, tmpAddr, tmpType, tmpData);
            return Packet.PacketType.Write;
        }


        override public Packet.PacketType createWrite(byte[] hexAddress, Packet.DataType type, String strData)
        {
            byte[] tmpAddr = Packet.HexNibbleToAsciiByte(hexAddress);
            // Two string characters count as one byte, e.g. a 12-character string passes 6.
            int len = strData.Length/2;
            IfType fieldObject = FactoryType.CreateType(type, len);

            byte[] tmpType = fieldObject.setFieldType();
            byte[] tmpData = fieldObject.setFieldData(strData);
            m_packet = new Packet(Packet.PacketType.Write, tmpAddr, tmpType, tmpData);
            return Packet.PacketType.Write;
        }

        public override bool IsOk()
        {
            // All four checks are computed before they are combined, so each one runs even when an
            // earlier one fails.
            bool lengthIsOk = checkLengthOfData();
            bool startEndIsOk = m_packet.IsStartEnd();
            bool isCmd = m_packet.IsCommand(Formating.Packet.PacketType.Write);          
            bool chkIsOk = m_packet.checkChecksum();



            return startEndIsOk && isCmd && chkIsOk && lengthIsOk;
        }
    }
}
