/*
 * Builds a serial port from the user settings, manages it, and computes expected reply lengths for
 * request frames. CreateCom reads every port parameter from UserSetting.Instance.ComPortSetting.
 * PortOpen creates the port on first use, and Error reports a problem in a message box and then
 * closes the port if it is open. The Port property here is separate from pat_port, which the send
 * and receive methods in the other part of this class use.
 */
using System;
using PelviRen.Settings;
using System.IO.Ports;
using System.Windows;
using PelviRen.Formating;
using System.Windows.Threading;

namespace PelviRen.Communication
{
    public partial class LantelinCommunication
    {
        SerialPort Port { get; set; }

        const int CMD_BYTES = 2;
        const int CHECKSUM_BYTE = 1;


        public Packet.PacketType receivedMessage;

        /// <summary>
        /// Copies the settings into the new port, so later changes to ComPortSetting do not reach
        /// an existing Port until CreateCom runs again.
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

        public bool PortOpen()
        {
            // Created only once; later calls reuse the same SerialPort with the settings it was
            // built with.
            if (Port == null)
                CreateCom();
            // Any exception from Open, whatever its cause, is reported with the same message and
            // gives false.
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

        /// <summary>
        /// Calculate how many bytes are expected to receive
        /// </summary>
        /// <param name="message">Request bytes</param>
        /// <returns>The expected bytes length</returns>
        public int GetRcvMessageLength(byte[] message)
        {
            // Four overhead bytes are subtracted from the request length; message[3] must exist,
            // so a request shorter than four bytes throws. Example: a 12-byte Read request gives 8
            // data bytes and an expected reply of 13 bytes; any other packet type expects 3.
            int dataByteLength = message.Length - (1 + 1 + 1 + 1);
            return message[3] == (byte)Packet.PacketType.Read ? 1 + 1 + dataByteLength + 1 + 1 + 1 : 1 + 1 + 1;
        }
        /// <summary>
        /// Shows the text as an error dialog, then closes Port if it exists and is open, so a path
        /// through Error ends with the port closed.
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
