/*
 * Lets the user build a read or write request from address, data type and length or value fields,
 * send it over the LantelinCommunication port, and view the traffic and the decoded reply. On
 * load, both data-type combo boxes list every Packet.DataType and start on Float. Selection
 * handlers then adjust the read-length box and the example hint for the chosen type. The send
 * handler stores the built message and its packet type on the singleton, and DataReceived and
 * ShowData rely on them afterwards.
 */
using PelviRen.Communication;
using PelviRen.Formating;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace PelviRen.UI
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDataTypeToListBox();
        }

        private void LoadDataTypeToListBox()
        {
            cmbReadDataType.ItemsSource = Enum.GetValues(typeof(PelviRen.Formating.Packet.DataType));
            // Enum.GetValues returns boxed enum values, and IndexOf finds Float among them by
            // value equality.
            cmbReadDataType.SelectedIndex = cmbReadDataType.Items.IndexOf(PelviRen.Formating.Packet.DataType.Float);

            cmbWriteDataType.ItemsSource = Enum.GetValues(typeof(PelviRen.Formating.Packet.DataType));
            cmbWriteDataType.SelectedIndex = cmbWriteDataType.Items.IndexOf(PelviRen.Formating.Packet.DataType.Float);
        }

        private void cmbReadDataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Read length matters only for RAW, which gets an editable box preset to 4; every
            // other type sends no length byte, so the box shows 0 and is locked.
            if ((PelviRen.Formating.Packet.DataType)cmbReadDataType.SelectedItem == PelviRen.Formating.Packet.DataType.RAW)
            {
                tbReadLen.IsEnabled = true;
                tbReadLen.Text = "4";
            }
            else
            {
                tbReadLen.IsEnabled = false;
                tbReadLen.Text = "0";
            }
        }

        private void cmbWriteDataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sets the input hint for each data type; a value outside these six leaves the
            // previous hint in place.
            switch ((PelviRen.Formating.Packet.DataType)cmbWriteDataType.SelectedItem)
            {
                case PelviRen.Formating.Packet.DataType.Float: lbExample.Content = "Example: 0.54"; break;
                case PelviRen.Formating.Packet.DataType.Date: lbExample.Content = "Example: 25.07.2018"; break;
                case PelviRen.Formating.Packet.DataType.Time: lbExample.Content = "Example: 12:27:05"; break;
                case PelviRen.Formating.Packet.DataType.Serial: lbExample.Content = "Example(HEX): 12345678"; break;
                case PelviRen.Formating.Packet.DataType.Firmware: lbExample.Content = "Example(ASCII): 1.23"; break;
                case PelviRen.Formating.Packet.DataType.RAW: lbExample.Content = "Example(HEX): 12345678"; break;
            }
        }
        private void rtbText_TextChanged(object sender, TextChangedEventArgs e)
        {
            rtbSendRcv.ScrollToEnd();
        }
        /// <summary>
        /// Any radio button wired to this handler enables Send; the read or write choice itself is
        /// taken from rbRead at send time.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            btnSend.IsEnabled = true;
        }

        /// <summary>
        /// Builds a read or write packet from the inputs, sends it, validates the reply and logs
        /// both directions. Hex addresses go through Convert.ToInt32; text it cannot convert is
        /// reported as a format error.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            byte[] snd_message;
            byte[] rcv_message;

            bool format = false;
            // Taken from the write combo even on the read path, which reads its own type from
            // cmbReadDataType.
            Packet.DataType data_type = (PelviRen.Formating.Packet.DataType)cmbWriteDataType.SelectedItem;
            // Address, length or value text that does not convert leaves format false, so the
            // format message below is shown instead of the exception.
            try
            {
                if (rbRead.IsChecked == true)//Create Read Packet
                {
                    // snd and next_message are replaced here, before the port check below, so they
                    // change even when nothing is sent.
                    LantelinCommunication.Instance.snd = new ReadMsg();

                    format = true;
                    // Address text is parsed as hex into an int whose bytes Sender then reverses;
                    // for example "1A" becomes 26.
                    byte[] data_addr = BitConverter.GetBytes(Convert.ToInt32(tbReadAddr.Text, 16));
                    int read_len = Convert.ToInt32(tbReadLen.Text);
                    LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(data_addr, (PelviRen.Formating.Packet.DataType)cmbReadDataType.SelectedItem, read_len);
                }
                else //Create Write Packet
                {
                    LantelinCommunication.Instance.snd = new WriteMsg();
                    // format stays false when checkPattern rejects the value, or when the catch
                    // below takes a conversion error; either stops the send below.
                    if (LantelinCommunication.Instance.snd.checkPattern(data_type, tbWriteData.Text))
                    {
                        format = true;

                        byte[] data_addr = BitConverter.GetBytes(Convert.ToInt32(tbWriteAddr.Text, 16));
                        LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createWrite(data_addr, (PelviRen.Formating.Packet.DataType)cmbWriteDataType.SelectedItem, tbWriteData.Text);

                    }
                    else
                    {
                        format = false;

                        //Focus and Select Write Data TextBox
                        tbWriteData.Focus();
                        tbWriteData.SelectionStart = 0;
                        tbWriteData.SelectionLength = tbWriteData.Text.Length;
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                format = false;
            }

            if (LantelinCommunication.Instance.IsPortOpen())
            {
                if (format)
                {
                    snd_message = LantelinCommunication.Instance.snd.GetBytes();
                    // The ASCII part of the log leaves out the last two bytes of the frame.
                    rtbSendRcv.Dispatcher.Invoke(() => rtbSendRcv.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + " SND: " + BitConverter.ToString(snd_message) + " ASCII: " + Encoding.ASCII.GetString(snd_message, 0, snd_message.Length - 2) + "\r"));
                    // sndWithRcv shows its own warning on a timeout or a closed port and returns
                    // null, so nothing more is logged in that case.
                    rcv_message = LantelinCommunication.Instance.sndWithRcv(snd_message);
                    if (rcv_message != null)
                    {
                        // ShowData runs only for a reply whose address and data type match the
                        // request; the raw reply is logged either way.
                        if (LantelinCommunication.Instance.DataReceived(rcv_message))
                        {
                            ShowData();
                        }
                        rtbSendRcv.Dispatcher.Invoke(() => rtbSendRcv.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + " RCV: " + BitConverter.ToString(rcv_message) + " ASCII: " + Encoding.ASCII.GetString(rcv_message, 0, rcv_message.Length - 2) + "\r"));
                    }
                }
                else
                {
                    MessageBox.Show("Data is not in correct format!", "Info", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
                MessageBox.Show("Port is closed!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);

        }

        /// <summary>
        /// Uses next_message from the last send to choose between decoded read data and the
        /// acknowledgement byte; it expects rcv to have just been filled by DataReceived.
        /// </summary>
        private void ShowData()
        {
            if (LantelinCommunication.Instance.next_message == Packet.PacketType.Read)
            {
                rtbData.Dispatcher.Invoke(() => rtbData.AppendText("Data Bytes: " + BitConverter.ToString(LantelinCommunication.Instance.rcv.GetAsciiData()) + "\r"));
                rtbData.Dispatcher.Invoke(() => rtbData.AppendText("Real Data: " + LantelinCommunication.Instance.rcv.GetRealDataToString() + "\r"));
            }
            else
            {
                // GetAck returns the byte before the last one, which is decoded as ASCII for
                // display.
                rtbData.Dispatcher.Invoke(() => rtbData.AppendText("ACK: " + Encoding.ASCII.GetString(LantelinCommunication.Instance.rcv.GetAck(), 0, LantelinCommunication.Instance.rcv.GetAck().Length).ToString() + "\r"));
            }
            rtbData.Dispatcher.Invoke(() => rtbData.ScrollToEnd());
        }
    }
}
