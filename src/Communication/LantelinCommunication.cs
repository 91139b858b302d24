/*
 * Singleton serial link to an instrument. It opens and closes a named COM port, writes request
 * frames, and collects the reply byte by byte until a line ending or an iteration limit. It then
 * checks a parsed reply against the request that was sent. Callers set snd to the outgoing message
 * and next_message to its packet type before sending; DataReceived reads both to pick the reply
 * parser and to compare address and data type. Failures are reported in message boxes and returned
 * as null or false rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.IO.Ports;
using PelviRen.Formating;
using static PelviRen.Formating.Packet;

namespace PelviRen.Communication
{
    public sealed partial class LantelinCommunication
    {
        /// <summary>
        /// Port used by the send and receive methods below; a new one is created on each openPort
        /// call.
        /// </summary>
        public SerialPort pat_port;
        public Message snd;
        public Message rcv;
        /// <summary>
        /// Packet type of the last built request; DataReceived uses it to choose the reply parser,
        /// and any value other than Read or Write makes it return false.
        /// </summary>
        public PacketType next_message;
        private static LantelinCommunication instance = null;
        /// <summary>
        /// Cap on read-loop iterations, not a wall-clock limit: idle iterations sleep about 1 ms,
        /// while iterations that read a byte do not sleep.
        /// </summary>
        private int timeout = 3000;
        /// <summary>
        /// Applied only when openPort creates a port, so SetBaudRate does not change a port that is
        /// already open.
        /// </summary>
        private int baudRate = 100000;
        private int writeTimeout = 1000;

        private LantelinCommunication() { }

        public static LantelinCommunication Instance
        {
            get
            {
                // Created on first access and reused for every later access.
                if (instance is null)
                {
                    instance = new LantelinCommunication();
                }

                return instance;
            }
        }

        public void SetBaudRate(int baudRate)
        {
            this.baudRate = baudRate;
        }

        public bool IsPortOpen()
        {
            // A port counts as open only if it exists, its name is still among the system's port
            // names and it is open; a port whose name has disappeared reports closed even while
            // IsOpen is still true.
            return pat_port != null && scanPorts().Contains(pat_port.PortName) && pat_port.IsOpen;
        }

        /// <summary>
        /// Funkcija koja otvara serijski port
        /// </summary>
        /// <param name="port">
        /// Naziv COM porta
        /// </param>
        /// <returns>
        /// Vraca false ukoliko je doslo do greske prilikom otvaranja
        /// </returns>
        public bool openPort(string port)
        {
            // Only the baud rate and write timeout are set here; the other parameters keep
            // SerialPort's defaults of 8 data bits, no parity and one stop bit.
            pat_port = new SerialPort(port);
            pat_port.BaudRate = baudRate;
            pat_port.WriteTimeout = writeTimeout;

            try
            {
                pat_port.Open();
                if (pat_port.IsOpen)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        public bool closePort()
        {
            // If no port has been created yet, pat_port is null and the resulting exception lands
            // in the catch, which shows its message and returns false.
            try
            {
                pat_port.Close();
                if (!pat_port.IsOpen)
                { 
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Funkcija za skeniranje dostupnih COM portova
        /// </summary>
        /// <returns>
        /// Vraca stringove sa nazivima dostupnih COM portova
        /// </returns>
        public static string[] scanPorts()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Sends two frames 20 ms apart, then reads one reply the same way sndWithRcv does; polling
        /// starts right after the second write with no extra wait.
        /// </summary>
        public byte[] CY_SndWithRcv(byte[] snd_message, byte[] read_response)
        {
            try
            {
                if (IsPortOpen())
                {
                    pat_port.Write(snd_message, 0, snd_message.Length);

                    Thread.Sleep(20);

                    pat_port.Write(read_response, 0, read_response.Length);

                    int m = 0;
                    string str = "";
                    int l1 = 0, l2 = 0;
                    // Stops when the newest byte is LF (10), or one byte after a CR (13), because
                    // l1 holds the byte before the newest one. Example: after CR and then X
                    // arrive, l1 is 13 and the loop ends with X included.
                    while ((m < timeout) && (l2 != 10 && l1 != 13))
                    {
                        if (pat_port.BytesToRead > 0)
                        {
                            l1 = l2;
                            l2 = pat_port.ReadByte();
                            // Each byte is widened to a char and later ASCII-encoded back, so
                            // bytes above 0x7F come back as '?' (0x3F) in the result.
                            str += (char)l2;
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                        m++;
                    }

                    byte[] bajtovi= Encoding.ASCII.GetBytes(str);

                    // A reply of 27 bytes or fewer counts as a timeout: bytes still waiting are
                    // read and discarded, a warning is shown and null is returned.
                    if (found(bajtovi.Length))
                    {
                         return bajtovi;

                    }
                   

                    int byteToRead = pat_port.BytesToRead;
                    byte[] fl = new byte[byteToRead];
                    pat_port.Read(fl, 0, byteToRead);
                    MessageBox.Show("Please check if instrument is connected to selected port!\nTimeout", "Warning");
                    return null;

                }
                else
                {
                    MessageBox.Show("Port Closed", "Warning");
                    return null;
                }
                
            }
            catch (Exception e)
            {
                MessageBox.Show("Please check if instrument is connected to selected port!\n" + e.Message, "Warning");
                return null;
            }

        }

        public byte[] sndWithRcv(byte[] snd_message)
        {
            try
            {
                if (IsPortOpen())
                {
                    pat_port.Write(snd_message, 0, snd_message.Length);

                    // Waits 50 ms after writing before polling for the reply.
                    Thread.Sleep(50);


                    int m = 0;
                    string str = "";
                    int l1 = 0, l2 = 0;
                    while ((m < timeout) && (l2 != 10 && l1 != 13))
                    {
                        if (pat_port.BytesToRead > 0)
                        {
                            l1 = l2;
                            l2 = pat_port.ReadByte();
                            str += (char)l2;
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }
                        m++;
                    }

                    byte[] bajtovi = Encoding.ASCII.GetBytes(str);
                    if (found(bajtovi.Length))
                    {
                        return bajtovi;
                    }
                   
                    int byteToRead = pat_port.BytesToRead;
                    byte[] fl = new byte[byteToRead];
                    pat_port.Read(fl, 0, byteToRead);
                    MessageBox.Show("Please check if instrument is connected to selected port!\nTimeout", "Warning");
                    return null;

                }
                else
                {
                    MessageBox.Show("Port Closed", "Warning");
                    return null;
                }
                
            }
            catch (Exception e)
            {
                MessageBox.Show("Please check if instrument is connected to selected port!\n" + e.Message, "Warning");
                return null;
            }

        }

        /// <summary>
        /// A reply is accepted only when it is longer than 27 bytes.
        /// </summary>
        private bool found(int val)
        {
            return 27 < val;
        }

        /// <summary>
        /// Parses received_data with the parser that matches next_message. Returns true only when
        /// the reply passes IsOk and its address bytes and data type equal those of snd, so snd
        /// must be the request just sent.
        /// </summary>
        public bool DataReceived(byte[] received_data)
        {   
            bool check = false;


            if (next_message == PacketType.Read)
            {
                rcv = new ReadResponseMsg(received_data);

            } else if(next_message == PacketType.Write)
            {
                rcv = new WriteResponseMsg(received_data);

            } else
            {
                // Neither Read nor Write: rcv is left as it was and false is returned.
                return check;
            }

            if (rcv.IsOk())
            {
                bool AddressIsEqual = snd.GetAddress().SequenceEqual(rcv.GetAddress());
                bool DataTypeIsEqual = snd.GetDataType() == rcv.GetDataType();

                if (AddressIsEqual && DataTypeIsEqual)
                {
                    check = true;
                }


            } else
            {
                check = false;
            }

            return check;
        }
    }

}
