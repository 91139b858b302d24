/*
 * Downloads stored measurement records from a device over the shared serial connection and turns
 * them into CSV lines, a JSON log and an Excel workbook. A JSON record script is loaded at
 * construction and describes the record layout, the addresses and the CSV and Excel column orders.
 * A calibration file supplies the row that holds the device serial. The Download handler first
 * asks for the record count, then reads the serial, then does one raw read per record; the same
 * JsonRecord object decodes each of these reads into all three output forms. Every exchange goes
 * through SendAndReceive, which sends whatever request was last placed in the communication
 * singleton. Long steps show a progress window that runs on its own thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using PelviRen.Communication;
using PelviRen.Csv;
using PelviRen.Formating;
using static PelviRen.Formating.Packet;
using PelviRen.Json;
using PelviRen.MSExcel;
using Newtonsoft.Json;
using NLog;

namespace PelviRen.UI
{
    /// <summary>
    /// Interaction logic for RecordsWindow.xaml
    /// </summary>
    public partial class RecordsWindow : Window
    {
        /// <summary>
        /// Serial read from the device just before a download; it is passed to the JSON log
        /// serializer and goes into the log header.
        /// </summary>
        private string deviceSerial;

        // NLog
        private static Logger loggerCsv = LogManager.GetLogger("Csv");

        /// <summary>
        /// These paths come from the application's appSettings, and each key has to exist: ToString
        /// on a missing (null) entry throws, and the window then can't be built.
        /// </summary>
        private string template_Eng_Path = ConfigurationManager.AppSettings["Template_Eng_Path"].ToString();
        private string json_Record_script_Path = ConfigurationManager.AppSettings["Json_Record_script_Path"].ToString();
        private string calibrationDataFileName = ConfigurationManager.AppSettings["Calibration_Data_Path"].ToString();
        private string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        /// <summary>
        /// Fixed switch that gates three things: loading the calibration file in the constructor,
        /// reading the serial before a download, and writing the JSON log of records.
        /// </summary>
        private bool createJsonLogOfRecords = true;

        /// <summary>
        /// Parsed record script, which also serves as the decoder; it holds the values of whichever
        /// record was last passed to Set_Values.
        /// </summary>
        private JsonRecord jsonFileRec;
        private Json.Record record;
        private List<Json.Structure> record_structure;
        private List<Json.CsvOrder> csvorder;
        private List<Json.ExcelOrder> excelorder;
        private JsonCalibration jsonFileCal = new JsonCalibration();
        private ObservableCollection<Json.Gui> guiList = new ObservableCollection<Json.Gui>();

        /// <summary>
        /// Record count reported by the device; it sizes every per-record array in getAllRecords.
        /// </summary>
        private ushort numOfRecords;
        private String[] csvStrArray;
        private RecordForExcel[] recordsForExcel;
        private Measurement[] recordsForJson;
        private JsonRecordsLog jsonLog;
        /// <summary>
        /// Excel grid and a matching red-colour flag for each cell, both indexed as [record, Excel
        /// column].
        /// </summary>
        private String[,] excelStrArray;
        private Boolean[,] excel_Red_Color_Flag;

        private CsvLog log = new CsvLog();

        /// <summary>
        /// Progress window and the thread that runs it; pbViewerShown lets the calling thread wait
        /// until that window exists.
        /// </summary>
        private ProgressBarWindow pbViewer;
        private Thread newWindowThread;
        private AutoResetEvent pbViewerShown = new AutoResetEvent(false);

        /// <summary>
        /// The port list is filled first, so Open is enabled only when a port was found. A failed
        /// script load leaves record null, and the Download handler checks for that.
        /// </summary>
        public RecordsWindow()
        {
            InitializeComponent();
            this.getPorts();
            this.Load_Json(json_Record_script_Path);
            if (createJsonLogOfRecords)
            {
                this.Load_CalibDataJson(calibrationDataFileName);
            }
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Boolean res;
            res = LantelinCommunication.Instance.IsPortOpen();
            // A port already open in the singleton, such as one opened from the serial port
            // window, is reused as it is.
            if (!res) res = LantelinCommunication.Instance.openPort(this.cmbCom.Text);
            if (res)
            {
                this.btnOpen.IsEnabled = false;
                this.btnRescan.IsEnabled = false;
                this.btnClose.IsEnabled = true;
                this.btnDownload.IsEnabled = true;
            }
            else
            {
                MessageBox.Show("Error opening serial port!");
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Boolean res;
            // Closing also disables Excel export, which is enabled again only by a new download.
            res = LantelinCommunication.Instance.closePort();
            if (res)
            {
                this.btnOpen.IsEnabled = true;
                this.btnRescan.IsEnabled = true;
                this.btnClose.IsEnabled = false;
                this.btnDownload.IsEnabled = false;
                this.btnExcel.IsEnabled = false;
            }
            else
            {
                MessageBox.Show("Error on closing serial port!");
            }
        }

        private void getPorts()
        {
            string[] ports = LantelinCommunication.scanPorts();
            cmbCom.Items.Clear();
            foreach (string s in ports)
            {
                cmbCom.Items.Add(s);
            }
            // When no ports were found, nothing can be selected, so SelectedValue stays null and
            // Open is disabled.
            cmbCom.SelectedIndex = 0;
            if (this.cmbCom.SelectedValue != null)
            {
                this.btnOpen.IsEnabled = true;
            }
            else
            {
                this.btnOpen.IsEnabled = false;
            }
        }

        private void btnScan_Port_Click(object sender, RoutedEventArgs e)
        {
            this.getPorts();
        }

        private void initVar_Json()
        {
            // Both checks write to the same status line, so a position error replaces a length
            // message. The fields below are copied from the script even when a check fails.
            if (!jsonFileRec.Check_Json())
            {
                tbJsonRes.Text = "Error in Json file! Section is not correct length";
                tbJsonRes.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                tbJsonRes.Text = "";
            }

            if (!jsonFileRec.Set_positions())
            {
                tbJsonRes.Text = "Error in Json file! Positions are not correct";
                tbJsonRes.Foreground = new SolidColorBrush(Colors.Red);
            }

            // Shortcuts into the parsed script; record also acts as the "script loaded" flag in
            // ButtonLoadJson_Click.
            record = jsonFileRec.pat_record.record;
            record_structure = jsonFileRec.pat_record.record.structures;
            csvorder = jsonFileRec.pat_record.csv_order;
            excelorder = jsonFileRec.pat_record.excel_order;
        }

        private void Load_Json(String jsonPath)
        {
            if (!File.Exists(jsonPath))
            {
                // Returning here leaves jsonFileRec and record null, so a later download is
                // refused.
                MessageBox.Show("File not found: " + json_Record_script_Path, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Any exception while reading or parsing ends in the message box below. Because record
            // is set only near the end of initVar_Json, a failure before that point leaves
            // Download refused.
            try
            {
                TextReader reader = new StreamReader(jsonPath);
                var responseString = reader.ReadToEnd();
                reader.Close();
                this.jsonFileRec = JsonConvert.DeserializeObject<JsonRecord>(responseString);

                this.tbFileName.Text = "Json file name: " + jsonFileRec.pat_record.file_name;
                this.tbFileVersion.Text = "Json file version: " + jsonFileRec.pat_record.file_version;
                this.initVar_Json();
            }
            catch
            {
                MessageBox.Show("Error in Json file " + json_Record_script_Path, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void Load_CalibDataJson(String jsonPath)
        {
            if (!File.Exists(jsonPath))
            {
                MessageBox.Show("File not found: " + jsonPath, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            TextReader reader = new StreamReader(jsonPath);
            var responseString = reader.ReadToEnd();
            reader.Close();
            this.jsonFileCal = JsonConvert.DeserializeObject<JsonCalibration>(responseString);

            // Only the gui list is kept, and getDeviceSerial searches it for the serial row. If
            // the file is missing, guiList stays empty and the serial reads as NA.
            this.guiList = jsonFileCal.pat_calibration.gui;
        }

        private string getDeviceSerial()
        {
            // The result stays "NA" when the port is closed, when no row has type Serial, or when
            // the exchange fails. Only the first Serial row found is queried.
            String str = "NA";
            if (LantelinCommunication.Instance.IsPortOpen())
            {
                foreach (Json.Gui gui in guiList)
                {
                    foreach (Json.Rows row in gui.group.rows)
                    {
                        if (row.type == DataType.Serial)
                        {
                            // A request is set up by storing it in the singleton's snd and
                            // next_message; SendAndReceive sends snd, and the reply is then read
                            // from rcv.
                            LantelinCommunication.Instance.snd = new ReadMsg();
                            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(this.GetAddressFromRow(row), DataType.Serial, 0);

                            if (this.SendAndReceive())
                            {
                                str = LantelinCommunication.Instance.rcv.GetRealDataToString();
                            }
                            return str;
                        }
                    }
                }
                return str;
            }
            MessageBox.Show("Port is not open!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            return str;
        }

        private ushort getNumOfRec()
        {
            // A failed exchange returns 0, which the Download handler reports as "no records".
            // Reply text that isn't a whole number from 0 to 65535 makes Convert.ToUInt16 throw.
            ushort ret = 0;
            LantelinCommunication.Instance.snd = new ReadMsg();
            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(this.ConvAddress(this.record.total_rec_num_address), DataType.TotalRecNum, 1);

            if (this.SendAndReceive())
            {
                ret = Convert.ToUInt16(LantelinCommunication.Instance.rcv.GetRealDataToString());
            }

            return ret;
        }

        /// <summary>
        /// Records that fail to read leave null entries in csvStrArray and entries without
        /// sections in recordsForExcel; the copy loop below leaves their Excel rows empty.
        /// </summary>
        private void getAllRecords()
        {
            // The progress window needs its own thread because the read loop below blocks this
            // calling thread until every record has been read.
            this.launchPbViewerThread("Reading records");
            this.tbRecords.Text = "";
            // csv
            this.csvStrArray = new string[numOfRecords];
            // excel
            this.recordsForExcel = new RecordForExcel[numOfRecords];
            // json
            this.jsonLog = new JsonRecordsLog();

            // excel
            this.excelStrArray = new string[numOfRecords, this.excelorder.Count];
            // The grid has one row per record and one column per entry in the script's Excel
            // order.
            this.excel_Red_Color_Flag = new bool[numOfRecords, this.excelorder.Count];
            for (int i = 0; i < numOfRecords; i++)
            {
                LantelinCommunication.Instance.snd = new ReadMsg();
                // Record i starts at first_address + i * length; for example, first_address 0x2000
                // with length 64 and i = 3 gives 0x2000 + 192 = 0x20C0. Exactly length bytes are
                // read raw.
                LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(this.getRecAddress(record.first_address, i, Convert.ToInt32(record.length)), DataType.RAW, Convert.ToInt32(record.length));

                if (this.SendAndReceive())
                {
                    byte[] dataRX = (byte[])LantelinCommunication.Instance.rcv.GetRealData();
                    // The same jsonFileRec decodes every record, so this record's CSV, JSON and
                    // Excel forms must all be taken before the next Set_Values overwrites them.
                    // Each check runs before the output that uses it: validation and colour come
                    // before the CSV string, and pass/fail comes before the Excel sections.
                    this.jsonFileRec.Set_Values(dataRX);

                    // csv
                    this.jsonFileRec.Check_ValidateOn();
                    this.jsonFileRec.Set_Color();
                    this.csvStrArray[i] = this.jsonFileRec.getCsvString();
                    this.tbRecords.Text += this.csvStrArray[i] + Environment.NewLine;

                    // json
                    if (this.createJsonLogOfRecords)
                    {
                        this.jsonLog.measuerements.Add(this.jsonFileRec.getJsonMeasurement());
                    }

                    // excel
                    this.jsonFileRec.Check_PassFail();
                    this.recordsForExcel[i] = this.jsonFileRec.getExcelString();
                }
            }
            // The log is written once, after all reads. It holds only the records that were read
            // successfully, and its header carries the serial from getDeviceSerial.
            if (this.createJsonLogOfRecords)
            {
                this.jsonLog.setUpHeader(this.deviceSerial, "NOT_USED");
                if (!JsonNetSerializer.SerializeRecordsToJson(this.jsonLog, this.deviceSerial))
                {
                    MessageBox.Show("Error with serializaton of data record to Json file", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }

            // Flattens each record's section values and red flags into the grid that SaveExcel
            // hands to the workbook writer.
            for (int i = 0; i < this.recordsForExcel.Length; i++)
            {
                if (this.recordsForExcel[i].section == null)
                    continue;
                for (int j = 0; j < this.recordsForExcel[i].section.Length; j++)
                {
                    this.excelStrArray[i, j] = this.recordsForExcel[i].section[j].value;
                    this.excel_Red_Color_Flag[i, j] = this.recordsForExcel[i].section[j].red_color;
                }
            }

            this.closepbViewer(this.pbViewer);
        }

        private void ButtonLoadJson_Click(object sender, RoutedEventArgs e)
        {
            if (this.record == null)
            {
                MessageBox.Show("Error in Json file " + json_Record_script_Path, "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Order matters here. The count sizes the arrays, the serial must be known before
            // getAllRecords writes the JSON log, and the CSV save uses the lines that the read
            // pass produced.
            this.numOfRecords = this.getNumOfRec();
            if (this.numOfRecords == 0)
            {
                MessageBox.Show("No Records to read", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            this.tbJsonRes.Text = "Number of Records is: " + this.numOfRecords.ToString();
            this.tbJsonRes.Foreground = new SolidColorBrush(Colors.Green);

            if (this.createJsonLogOfRecords)
            {
                this.deviceSerial = this.getDeviceSerial();
            }

            this.getAllRecords();
            this.log.Save(this.csvorder, this.csvStrArray);

            this.btnExcel.IsEnabled = true;
        }

        private byte[] getRecAddress(string base_address, int multi, int rec_len)
        {
            // Parses the hex base (an optional 0x prefix is removed) and returns the shifted int
            // as four bytes in the platform's byte order. For example, "0x1000" with multi 2 and
            // rec_len 16 gives 0x1020.
            int baddr = Convert.ToInt32(base_address.Replace("0x", ""), 16);
            int shift = multi * rec_len;
            return BitConverter.GetBytes(baddr + shift);
        }

        private byte[] ConvAddress(string address)
        {
            // Uses the same hex parsing and byte order as getRecAddress, but with no offset.
            return BitConverter.GetBytes(Convert.ToInt32(address.Replace("0x", ""), 16));
        }

        private byte[] GetAddressFromRow(Json.Rows selectedRow)
        {
            // Colons in a row address are removed before parsing, so "00:12" becomes "0012", which
            // is 18.
            return BitConverter.GetBytes(Convert.ToInt32(selectedRow.address.Replace(":", ""), 16));
        }

        private Boolean SendAndReceive()
        {
            // Returns true only when a reply arrived and DataReceived accepted it; after that, rcv
            // holds the parsed reply. No reply gives false with no message, while a rejected reply
            // or a closed port shows one.
            if (LantelinCommunication.Instance.IsPortOpen())
            {
                byte[] packet = LantelinCommunication.Instance.snd.GetBytes();
                byte[] rec_packet = LantelinCommunication.Instance.sndWithRcv(packet);

                if (rec_packet != null)
                {
                    if (LantelinCommunication.Instance.DataReceived(rec_packet))
                        return true;
                    else
                    {
                        MessageBox.Show("RX Packet incorrect!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                MessageBox.Show("Port is not open!", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog opens in the CSV log folder with a default name built by CsvLog. Any
                // exception from the dialog or from the save lands in the catch below.
                SaveFileDialog fs = new SaveFileDialog();
                fs.InitialDirectory = Path.Combine(CsvLog.root, CsvLog.path);
                fs.RestoreDirectory = true; fs.Title = "Save Excel File";
                fs.Filter = "Excel Files|*.xls";
                fs.FileName = CsvLog.Set_FileName(".xls");
                if (fs.ShowDialog() == true)
                {
                    string file = fs.FileName;
                    this.SaveExcel(file);
                }
            }
            catch (Exception excp)
            {
                MessageBox.Show(excp.Message);
            }
        }

        private void SaveExcel(string path)
        {
            this.launchPbViewerThread("Saving data to Excel");
            // The template path is relative to the application folder. The arrays written out are
            // the ones from the last download.
            Excel excel = new Excel(AppDomain.CurrentDomain.BaseDirectory + template_Eng_Path, 1);
            try
            {
                excel.SaveRecordListFast(path, excelStrArray, excel_Red_Color_Flag);
            }
            finally
            {
                // If saving throws, the workbook is still disposed and the progress window
                // closed, and the exception goes to Button_Click's message box.
                excel.Dispose();
                this.closepbViewer(this.pbViewer);
            }

            MessageBox.Show("File " + path + " saved!", "Saved");
        }

        private void launchPbViewerThread(String title)
        {
            this.newWindowThread = new Thread(() =>
            {
                this.ThreadStartingPoint(title);
            });
            // A WPF window needs an STA thread running its own dispatcher. Marking the thread as
            // background keeps it from holding the process open.
            this.newWindowThread.SetApartmentState(ApartmentState.STA);
            this.newWindowThread.IsBackground = true;
            this.newWindowThread.Start();
            // Returns once the progress window exists, so closepbViewer always finds this one.
            this.pbViewerShown.WaitOne();
        }

        private void ThreadStartingPoint(String title)
        {
            // pbViewer is assigned on the new thread; launchPbViewerThread waits until it is shown.
            pbViewer = new ProgressBarWindow();
            pbViewer.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            pbViewer.Title = title;

            pbViewer.Show();
            this.pbViewerShown.Set();
            //start the Dispatcher processing
            Dispatcher.Run();
        }

        private void closepbViewer(Window w)
        {
            // The window belongs to the progress thread, so Close is marshalled through that
            // window's dispatcher unless the call is already on that thread. Aborting the thread
            // afterwards is what ends its Dispatcher.Run.
            if (w.Dispatcher.CheckAccess())
            {
                w.Close();
            }
            else
            {
                w.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(w.Close));
            }

            // Stop the Dispatcher processing
            this.newWindowThread.Abort();
        }

        private void MenuItem_Template_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
