using System;
using PelviRen.Settings;
using System.IO.Ports;
using System.Windows;
using PelviRen.Formating;
using System.Windows.Threading;

namespace PelviRen.Communication
{
    /// <summary>
    /// Single shared instance holding the open port and the state of the last exchange (request
    /// type, sender, receiver); the UI reaches it only through Instance.
    /// </summary>
    public class LantelinCommunication
    {
        public static LantelinCommunication Instance { get; private set; }
        static LantelinCommunication()
        {
            Instance = new LantelinCommunication();
        }

        SerialPort Port { get; set; }

        const int CMD_BYTES = 2;
        const int CHECKSUM_BYTE = 1;


        public Packet.PacketType receivedMessage;

        public Packet.PacketType next_message;

        public Sender snd;
        public Receiver rcv;

        /// <summary>
        /// Reads the current settings at the moment of creation, so later setting changes need a
        /// new port object.
        /// </summary>
        public void CreateCom()
        {
            Port = new SerialPort()
            {
                PortName = "COM" + UserSetting.Instance.ComPortSetting.PortNo,
                BaudRate = UserSetting.Instance.ComPortSetting.BaudRate,
                Parity = UserSetting.Instance.ComPortSetting.Parity,
                DataBits = UserSetting.Instance.ComPortSetting.DataBits,
                StopBits = UserSetting.Instance.ComPortSetting.StopBits,
                ReadTimeout = UserSetting.Instance.ComPortSetting.ReadTimeOut,
                WriteTimeout = UserSetting.Instance.ComPortSetting.WriteTimeOut
            };
        }

        /// <summary>
        /// Creates the port lazily on first open; any exception from Open is reported and turned
        /// into false.
        /// </summary>
        public bool PortOpen()
        {
            if (Port == null)
                CreateCom();
            try
            {
                Port.Open();
                return true;
            }
            catch (Exception)
            {
                Error("COM Port is already opened or maybe in use by other applications, Please close port");
                return false;
            }

        }
        /// <summary>
        /// Does nothing when the port was never created or is already closed.
        /// </summary>
        public void PortClose()
        {
            if (Port == null || !Port.IsOpen)
                return;
            try
            {
                Port.Close();
            }
            catch (Exception)
            {
                Error("Error Occur when Closing Com Port");
            }
        }

        public bool IsPortOpen()
        {
            return Port != null ? Port.IsOpen : false;
        }



        /// <summary>
        /// Send Message to COM Port and Read Incoming Message
        /// </summary>
        /// <param name="message">CMD Bytes</param>
        /// <returns>Incoming Message Bytes</returns>
        public byte[] sndWithRcv(byte[] message)
        {
            byte[] rcv_message;
            // With parity enabled one extra byte is read beyond the computed reply length.
            if (UserSetting.Instance.ComPortSetting.Parity == Parity.None)
            {
                rcv_message = new byte[GetRcvMessageLength(message)];
            }
            else
            {
                rcv_message = new byte[GetRcvMessageLength(message) + 1];
            }

            if (IsPortOpen())
            {
                try
                {
                    // Stale bytes from an earlier reply are dropped so the read loop starts at the
                    // new reply.
                    Port.DiscardInBuffer();
                    Port.Write(message, 0, message.Length);
                    // Reads exactly the expected count byte by byte; ReadByte blocks up to
                    // ReadTimeout per byte.
                    for (int i = 0; i < rcv_message.Length; i++)
                    {
                        rcv_message[i] = (byte)Port.ReadByte();
                    }
                }
                catch (TimeoutException)
                {
                    Error("TimeOut");
                    return null;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return rcv_message;
        }

        /// <summary>
        /// Validates the reply in rcv; next_message must already hold the type of the request that
        /// was just sent.
        /// </summary>
        public bool DataReceived(byte[] message)
        {
            // A write reply carries one checksum byte more than a read reply in the length
            // Receiver subtracts.
            rcv = new Receiver(message, (next_message == Packet.PacketType.Read) ? CMD_BYTES : (CMD_BYTES + CHECKSUM_BYTE));
            receivedMessage = rcv.Precheck();
            if (receivedMessage == Packet.PacketType.Read)
            {
                //Precheck Data Payload Bytes Checksum and Parse Data Type
                return rcv.IsChecksumCorrect() ? rcv.ReadingDataTypeCheck(rcv.GetData()) : false;
            }
            else if (receivedMessage == Packet.PacketType.Write)
            {
                return rcv.IsChecksumCorrect();
            }
            return false;

        }

        /// <summary>
        /// Calculate how many bytes are expected to receive
        /// </summary>
        /// <param name="message">Request bytes</param>
        /// <returns>The expected bytes length</returns>
        public int GetRcvMessageLength(byte[] message)
        {
            int dataByteLength = message.Length - (1 + 1 + 1 + 1);
            return message[3] == (byte)Packet.PacketType.Read ? 1 + 1 + dataByteLength + 1 + 1 + 1 : 1 + 1 + 1;
        }
        /// <summary>
        /// Shows the message and closes the port, so any error reported here needs the port
        /// reopened.
        /// </summary>
        public void Error(string mssg)
        {
            MessageBox.Show(mssg, "Info", MessageBoxButton.OK, MessageBoxImage.Error);
            if (Port == null)
                return;
            if (Port.IsOpen)
                Port.Close();
        }
    }
}
