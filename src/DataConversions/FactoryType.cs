/*
 * Maps a data type code to a new converter for that field type. The int overload takes the raw
 * code and sends any code it does not list to DataRAW. The DataType overload also takes a length,
 * passes it to DataRAW for the RAW type, and returns null for codes without a case. Each call
 * creates a new instance, which matters because DataDate and DataTime keep the last converted
 * value in a field.
 */
namespace PelviRen.DataConversions
{
    class FactoryType
    {
        /// <summary>
        /// Returns null for any input.
        /// </summary>
        static IfType CreateType(byte[] type)
        {
            return null;
        }
        internal static IfType CreateType(int type)
        {
            // Keeps the low 15 bits, clearing bit 15. For example, 0x8005 gives 0x0005. The result
            // is used only as the DataRAW argument.
            int newType = type & 0x7FFF;

            // This switch has no RAW case, so the RAW code goes to the default branch like any
            // other code not listed.
            switch (type)
            {
                case (int)PelviRen.Formating.Packet.DataType.Float:
                    {
                        return (new DataFloat());
                    }
                case (int)PelviRen.Formating.Packet.DataType.Date:
                    {
                        return (new DataDate());
                    }
                case (int)PelviRen.Formating.Packet.DataType.Time:
                    {
                        return (new DataTime());
                    }
                case (int)PelviRen.Formating.Packet.DataType.Serial:
                    {
                        return (new DataSerial());
                    }
                case (int)PelviRen.Formating.Packet.DataType.Firmware:
                    {
                        return (new DataFirmware());
                    }
                case (int)PelviRen.Formating.Packet.DataType.TotalRecNum:
                    {
                        return (new DataTotalRecNum());
                    }
                default:
                    {
                        return (new DataRAW(newType));
                    }
            }
        }
        /// <summary>
        /// Returns null for a code with no case, so callers must check the result. length is used
        /// only for RAW.
        /// </summary>
        internal static IfType CreateType(PelviRen.Formating.Packet.DataType type, int length)
        {
            switch (type)
            {
                case PelviRen.Formating.Packet.DataType.Float:
                    {
                        return (new DataFloat());
                    }
                case PelviRen.Formating.Packet.DataType.Date:
                    {
                        return (new DataDate());
                    }
                case PelviRen.Formating.Packet.DataType.Time:
                    {
                        return (new DataTime());
                    }
                case PelviRen.Formating.Packet.DataType.Serial:
                    {
                        return (new DataSerial());
                    }
                case PelviRen.Formating.Packet.DataType.Firmware:
                    {
                        return (new DataFirmware());
                    }
                case PelviRen.Formating.Packet.DataType.RAW:
                    {
                        return (new DataRAW(length));
                    }
                case PelviRen.Formating.Packet.DataType.TotalRecNum:
                    {
                        return (new DataTotalRecNum());
                    }
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
