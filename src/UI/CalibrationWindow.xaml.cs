/*
 * Lets the user view and change device calibration values over a serial link, using a calibration
 * layout loaded from a JSON file. On construction the port dialog opens first, the JSON layout
 * fills the shared group list bound to the window, and every row is read from the device while a
 * progress window runs on its own thread. Read and write passes walk each group and row and store
 * them in selectedGuiGroup and selectedRow. They set readWrite and call SendMsg, which builds a
 * packet on the LantelinCommunication singleton. SendAndReceive then sends it and checks the
 * reply, and ShowData copies the result into the current row.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Newtonsoft.Json;
using PelviRen.Json;
using PelviRen.Communication;
using IOPath = System.IO.Path;

using System.IO;
using PelviRen.Formating;
using System.Configuration;

using System.Management;
using System.IO.Ports;
using System.Collections.ObjectModel;
using Spire.Xls;

using NLog;
using NLog.Config;
using NLog.Targets;
using System.ComponentModel.DataAnnotations;
using System.Threading;

namespace PelviRen.UI
{
    public partial class CalibrationWindow : Window
    {

        /// <summary>
        /// Read once when the window is created; if the key is absent, AppSettings returns null and
        /// ToString throws before the constructor runs.
        /// </summary>
        private string filename = ConfigurationManager.AppSettings["Calibration_Data_Path"].ToString();
        /// <summary>
        /// Static, so every instance shares it; Load_Json points it at the deserialized list, so
        /// edits made through the UI change the same objects that makeReport serializes.
        /// </summary>
        public static ObservableCollection<Gui> guiList = new ObservableCollection<Gui>();
        /// <summary>
        /// Cursor fields set by the read and write loops before each SendMsg call; SendMsg,
        /// GetAddressFromRow and ShowData read them instead of taking parameters.
        /// </summary>
        private Rows selectedRow;
        private Gui selectedGuiGroup;

        private JsonCalibration jsonFileCal = new JsonCalibration();

        /// <summary>
        /// Selects the branch in SendMsg; any value other than "read" or "write", including this
        /// initial empty string, makes SendMsg do nothing.
        /// </summary>
        private string readWrite = "";

        private SerialPortWindow serialPortWindow;
        private ProgressBarWindow pbViewer;
        private Thread newWindowThread;
        /// <summary>
        /// Signalled by the progress thread once its window is shown; launchPbViewerThread blocks
        /// on it.
        /// </summary>
        private AutoResetEvent pbViewerShown = new AutoResetEvent(false);

        public CalibrationWindow()
        {
            InitializeComponent();

            Window_Loaded();
        }

        /// <summary>
        /// The modal port dialog comes first so the button state and the initial ReadAll see the
        /// chosen port; if the JSON file is missing, guiList stays empty and ReadAll sends nothing.
        /// </summary>
        private void Window_Loaded()
        {
            serialPortWindow = new SerialPortWindow();

            ComPort_Window();

            Set_buttons(LantelinCommunication.Instance.IsPortOpen());

            Load_Json(filename);

            launchPbViewerThread();



            ReadAll();


            closepbViewer(pbViewer);
        }
        private void Set_buttons(Boolean status)
        {
            btnReport.IsEnabled = status;
            btnWrite.IsEnabled = status;
            btnRead.IsEnabled = status;
        }
        /// <summary>
        /// ShowDialog blocks until the dialog closes, so the buttons reflect whatever port state
        /// the user left.
        /// </summary>
        private void ComPort_Window()
        {
            serialPortWindow.ShowDialog();
            Set_buttons(LantelinCommunication.Instance.IsPortOpen());
        }
        private void Dev_Mode()
        {
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
        }
        /// <summary>
        /// A missing file only shows a message and leaves the previously loaded data in place.
        /// </summary>
        private void Load_Json(string jsonPath)
        {
            if (!File.Exists(jsonPath))
            {
                MessageBox.Show("File not found: " + filename, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            //2) load json to new data
            string json = File.ReadAllText(jsonPath);
            this.jsonFileCal = JsonConvert.DeserializeObject<JsonCalibration>(json);
            // The list is shared by reference with jsonFileCal, not copied, which is what lets
            // makeReport save the values shown on screen.
            CalibrationWindow.guiList = jsonFileCal.pat_calibration.gui;

            tbFileName.Text = "Json file name: " + jsonFileCal.pat_calibration.file_name;
            tbFileVersion.Text = "Json file version: " + jsonFileCal.pat_calibration.file_version;

            // ItemsSource must be reassigned because guiList now refers to a new collection.
            itemCalibControl.ItemsSource = guiList;
        }

        /// <summary>
        /// Copies each checked row's default into its write field without sending anything; the
        /// user still has to press the write button.
        /// </summary>
        private void TestSlavChe()
        {
            foreach (Gui gui in guiList)
            {
                selectedGuiGroup = gui;
                foreach (Rows item in gui.group.rows)
                {
                    if (item.send)
                    {
                        item.writeTb = item.@default;
                    }
                }
            }
        }

        /// <summary>
        /// Sends one read per row for every row, whatever its send flag, one after another on the
        /// calling thread.
        /// </summary>
        private void ReadAll()
        {
            if (LantelinCommunication.Instance.IsPortOpen())
            {
                readWrite = "read";
                foreach (var gui in guiList)
                {
                    selectedGuiGroup = gui;
                    foreach (Rows item in gui.group.rows)
                    {
                        selectedRow = item;
                        SendMsg();
                    }
                    
                }
            }
            else
            {
                MessageBox.Show("Port is not open!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        /// <summary>
        /// Visits every row, but SendMsg sends only those whose send flag is set.
        /// </summary>
        private void WriteAll()
        {
            if (LantelinCommunication.Instance.IsPortOpen())
            {
                readWrite = "write";
                foreach (var gui in guiList)
                {
                    selectedGuiGroup = gui;
                    foreach (Rows item in gui.group.rows)
                    {
                        selectedRow = item;
                        SendMsg();
                    }
                }
            }
            else
            {
                MessageBox.Show("Port is not open!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
        private void SendMsg()
        {
            if(readWrite == "write")
            {
                // A row that fails the format or MIN/MAX check gets a message box, and the loop in
                // WriteAll continues with the next row.
                if (selectedRow.send)
                {

                    LantelinCommunication.Instance.snd = new WriteMsg();

                    if (LantelinCommunication.Instance.snd.checkPattern(selectedRow.type, selectedRow.writeTb))
                    {
                        if (LantelinCommunication.Instance.snd.checkMinMax(selectedRow.type, selectedRow.writeTb, 
                            selectedRow.min, selectedRow.max))
                        {

                            // The value returned by createWrite is kept in next_message, which
                            // ShowData later compares with Packet.PacketType to decide how to
                            // treat the reply.
                            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createWrite(GetAddressFromRow(), 
                                selectedRow.type, selectedRow.writeTb);

                            SendAndReceive();
                        }
                        else
                        {
                            MessageBox.Show("Data \"" + selectedGuiGroup.group.text + ":" + selectedRow.label + "\" is not in MIN/MAX range!", 
                                "Info", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Data \"" + selectedGuiGroup.group.text + ":" + selectedRow.label + "\" is not in correct format!", 
                            "Info", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else if(readWrite == "read")
            {
                int def = 0;
                // Only RAW rows send their default as an integer argument to the read request;
                // every other type sends 0. Convert.ToInt32 throws if that default is not numeric.
                if (selectedRow.type == Packet.DataType.RAW)
                {
                    def = Convert.ToInt32(selectedRow.@default);
                }

                LantelinCommunication.Instance.snd = new ReadMsg();

                LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(GetAddressFromRow(), 
                    selectedRow.type, def);

                SendAndReceive();
            }
        }
        /// <summary>
        /// Example: address "00:1A" becomes "001A", parses as hex to 26, and on a little-endian
        /// machine yields bytes {0x1A, 0, 0, 0}; non-hex text throws FormatException, and more than
        /// eight hex digits throw OverflowException.
        /// </summary>
        private byte[] GetAddressFromRow()
        {
            return BitConverter.GetBytes(Convert.ToInt32(selectedRow.address.Replace(":", ""), 16));
        }
        /// <summary>
        /// A null reply is ignored without any message; on a valid reply DataReceived is expected
        /// to fill rcv before ShowData reads it.
        /// </summary>
        private void SendAndReceive()
        {

            byte[] bytes = LantelinCommunication.Instance.snd.GetBytes();

            byte[] rcvData = LantelinCommunication.Instance.sndWithRcv(bytes);

            if (rcvData != null)
            {
                if (LantelinCommunication.Instance.DataReceived(rcvData))
                {
                    ShowData();
                }
                else
                {
                    MessageBox.Show("RX Packet incorrect!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }
        // sem pride, ko imamo podatke v objektu rcv
        public void ShowData()
        {
            // A reply is applied only if its four address bytes, read as an int, match the current
            // row's addrInt; otherwise the row is left unchanged.
            if (BitConverter.ToInt32(LantelinCommunication.Instance.rcv.GetAddress(), 0) == selectedRow.addrInt)
            {
                if (LantelinCommunication.Instance.next_message == Packet.PacketType.Read)
                {
                    string data = LantelinCommunication.Instance.rcv.GetRealDataToString();
                    selectedRow.readTb = data;
                }
                else if (LantelinCommunication.Instance.next_message == Packet.PacketType.Write)
                {
                    // After an acknowledged write, the write value is copied into the read field,
                    // so the display shows the value the device accepted.
                    if (LantelinCommunication.Instance.rcv.IsAcknowledged())
                    {
                        selectedRow.readTb = selectedRow.writeTb;
                    }
                }
            }
        }
        private void makeReport()
        {

            try
            {
                // Uses the first row of the first group as the device id, e.g. "1234" becomes
                // "00001234"; an empty list or a null readTb throws and ends in the catch below.
                string saveFileName = guiList[0].group.rows[0].readTb.PadLeft(8, '0');
                // These header changes stay in jsonFileCal after saving, but the header text boxes
                // are not refreshed.
                jsonFileCal.pat_calibration.file_name = "Saved calibration data for device id: " + saveFileName;
                jsonFileCal.pat_calibration.file_version = "Saved Data";

                if (!JsonNetSerializer.SerializeObject(jsonFileCal, saveFileName))
                {
                    MessageBox.Show("Error with serialization of calibration data to Json file", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch
            {
                // Catches every exception in the block, including any thrown while serializing,
                // and reports it as data not loaded.
                MessageBox.Show("Data is not loaded", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        // events:
        private void CheckAll_Click(object sender, RoutedEventArgs e)
        {
            CheckAll(true);
        }
        private void UnCheckAll_Click(object sender, RoutedEventArgs e)
        {
            CheckAll(false);
        }
        /// <summary>
        /// Only writable rows are changed; read-only rows keep their current send flag.
        /// </summary>
        private void CheckAll(bool yn)
        {
            foreach (Gui gui in guiList)
            {
                foreach (Rows item in gui.group.rows)
                {
                    if (item.writable)
                    {
                        item.send = yn;
                    }
                }
            }
        }
        /// <summary>
        /// Writes first and then reads everything back, so the saved report holds the device's
        /// values rather than the typed ones; everything runs on the UI thread, and only the
        /// progress window keeps redrawing.
        /// </summary>
        private void Button_SendWrite_Click(object sender, RoutedEventArgs e)
        {
            Set_buttons(false);
            launchPbViewerThread();
            WriteAll();
            ReadAll();
            makeReport();
            closepbViewer(pbViewer);
            // Buttons are re-enabled without checking whether the port is still open.
            Set_buttons(true);
        }
        private void Button_Send_Click(object sender, RoutedEventArgs e)
        {
            Set_buttons(false);
            launchPbViewerThread();
            ReadAll();
            closepbViewer(pbViewer);
            Set_buttons(true);
        }
        private void ButtonReport_Click(object sender, RoutedEventArgs e)
        {
            makeReport();
        }
        private void MenuItemComPort_Click(object sender, RoutedEventArgs e)
        {
            ComPort_Window();
        }
        private void ButtonDefault_Click(object sender, RoutedEventArgs e)
        {
            TestSlavChe();
        }
        private void ButtonLoadJson_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            // Limits the dialog to .json files; cancelling leaves the current data loaded.
            fileDialog.Filter = "JSON | *.json";

            if (fileDialog.ShowDialog() == true)
            {
                string jsonPath = fileDialog.FileName;
                Load_Json(jsonPath);
            }
        }
        private void MenuItemDevMode_Click(object sender, RoutedEventArgs e)
        {
            Dev_Mode();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The port dialog instance is kept for reuse, so it is closed explicitly along with
            // this window.
            serialPortWindow.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing this window shuts down the whole application with exit code 0.
            Application.Current.Shutdown(0);
        }


        /// <summary>
        /// Starts a new STA thread on every call, because a WPF window needs an STA thread with its
        /// own dispatcher; IsBackground keeps that thread from holding the process open.
        /// </summary>
        private void launchPbViewerThread()
        {
            newWindowThread = new Thread(new ThreadStart(ThreadStartingPoint));
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.IsBackground = true;
            newWindowThread.Start();
            // Returns once the progress window exists, so closepbViewer always finds this one.
            pbViewerShown.WaitOne();
        }

        private void ThreadStartingPoint()
        {
            pbViewer = new ProgressBarWindow();
            pbViewer.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            pbViewer.Show();
            pbViewerShown.Set();
            // Runs the message loop that keeps the progress window alive until closepbViewer stops
            // this thread.
            System.Windows.Threading.Dispatcher.Run();
        }

        /// <summary>
        /// The window belongs to the progress thread, so it must be closed through that thread's
        /// dispatcher when called from the UI thread; afterwards the thread itself is aborted.
        /// </summary>
        private void closepbViewer(Window w)
        {
            if (!w.Dispatcher.CheckAccess())//Dispatcher.CheckAccess() determines whether the calling thread has access to this Dispatcher.
            {
                w.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(w.Close));
                //Dispatcher.Invoke() executes the specified delegate synchronously on the thread the Dispatcher is associated with. 
                //The Dispatcher will remain blocked until the delegate completes or is aborted while being executed.
            }
            else
            {
                w.Close();
            }
            newWindowThread.Abort();
        }
    }
}
