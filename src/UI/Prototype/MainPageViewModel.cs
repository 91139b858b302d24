/*
 * View model for the main window. It finds a serial adapter for the measuring instrument, reads
 * the stored test records and hands them to the record list, the CSV export and the certificate
 * dialog. On construction it restores the saved UI language from language.json under the common
 * application data folder, then scans ports. Which port search succeeds sets the baud rate and the
 * parser mode. Opening a port reads the record count and the model code. The download command then
 * runs getInfo and getAllRecords on worker tasks, each opening the port itself, and FillModels
 * wraps the results for binding. Status gates the commands: Connected enables download, and
 * TransferInProgress blocks port refresh until the transfer ends.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System;
using PelviRen.Models;
using PelviRen.Startup.Command;
using System.Threading.Tasks;
using PelviRen.Certificate;
using System.IO;
using Newtonsoft.Json;
using System.Reflection;
using Newtonsoft.Json.Converters;
using System.Globalization;
using PelviRen.Comport;
using System.ComponentModel.DataAnnotations;
using Microsoft.Win32;
using System.Media;
using System.Dynamic;
using Newtonsoft.Json.Linq;
using PelviRen.Csv;
using PelviRen.Formating;
using PelviRen.Json;

namespace PelviRen.UI.Prototype
{
    public class MainPageViewModel : INotifyPropertyChanged
    {

        private BackgroundWorker main_worker;
        private string COM_PORT = "";
        /// <summary>
        /// Raw test models from the last download. getAllRecords replaces this collection,
        /// FillModels wraps each entry for display, and ExportToCsv writes the whole collection
        /// out.
        /// </summary>
        private ObservableCollection<LANTELIN_TestModel> Models;


        /*-------------*/
        #region Miscellaneous
        private LANTELIN_Parse lantelin_parse;
        /// <summary>
        /// Set by FindAndInitPortForLANTELIN to record which port search found the adapter. At most
        /// one of the two is true. IS_CY is passed to each new LANTELIN_Parse.
        /// </summary>
        private bool IS_CY = false;
        private bool IS_FTDI = false;
        /// <summary>
        /// Instrument identity read over the port: model is filled by SetModel, and the firmware
        /// fields by getInfo. CreateCertificate later turns fwVersion and fwLanguage into text for
        /// the certificate.
        /// </summary>
        UInt32 model;
        UInt16 fwVersion;
        char fwSpecialVersion;
        byte fwLanguage;
        PelviRen.Csv.CsvLog _csv;
        /// <summary>
        /// Each label property below starts from the resource string for the current culture. Its
        /// setter raises PropertyChanged only when the text actually differs, so SetTranslations
        /// can reassign all of them after a culture switch and only changed labels refresh.
        /// </summary>
        public string SoftwareName
        {
            get { return softwarename; }
            set
            {
                if (softwarename != value)
                {
                    softwarename = value;
                    OnPropertyChanged(nameof(SoftwareName));
                }
            }

        }

        /// <summary>
        /// Field initializers run before the constructor body, so these labels start in whatever
        /// culture is current then. LoadJson later reapplies them through SetTranslations once the
        /// saved culture is set.
        /// </summary>
        string softwarename = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelSoftwareName;

        string softwareVersion;
        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set
            {
                if (softwareVersion != value)
                {
                    softwareVersion = value;
                    OnPropertyChanged(nameof(SoftwareVersion));
                }
            }
        }

        string clearall = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelClearAll;
        public string ClearAll
        {
            get { return clearall; }
            set
            {
                if (clearall != value)
                {
                    clearall = value;
                    OnPropertyChanged(nameof(ClearAll));
                }
            }
        }

        string download = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelDownload;
        public string Download
        {
            get { return download; }
            set
            {
                if (download != value)
                {
                    download = value;
                    OnPropertyChanged(nameof(Download));
                }
            }
        }

        string export = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelExport;
        public string Export
        {
            get { return export; }
            set
            {
                if (export != value)
                {
                    export = value;
                    OnPropertyChanged(nameof(Export));
                }
            }
        }

        string certificate = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelCertificate;
        public string Certificate
        {
            get { return certificate; }
            set
            {
                if (certificate != value)
                {
                    certificate = value;
                    OnPropertyChanged(nameof(Certificate));
                }
            }
        }

        string date = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelDate2;
        public string Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    OnPropertyChanged(nameof(Date));
                }
            }
        }

        string system = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelSystem;
        public string MeasSystem
        {
            get { return system; }
            set
            {
                if (system != value)
                {
                    system = value;
                    OnPropertyChanged(nameof(MeasSystem));
                }
            }
        }

        string name = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelName;
        public string Name
        {
            get { return name; }
            set
            {
                if (name != value)
                {
                    name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        string customerID = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelCustomerID;
        public string CustomerID
        {
            get { return customerID; }
            set
            {
                if (customerID != value)
                {
                    customerID = value;
                    OnPropertyChanged(nameof(CustomerID));
                }
            }
        }

        string locationID = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelLocationID;
        public string LocationID
        {
            get { return locationID; }
            set
            {
                if (locationID != value)
                {
                    locationID = value;
                    OnPropertyChanged(nameof(LocationID));
                }
            }
        }

        string objectID = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelObjectID;
        public string ObjectID
        {
            get { return objectID; }
            set
            {
                if (objectID != value)
                {
                    objectID = value;
                    OnPropertyChanged(nameof(ObjectID));
                }
            }
        }

        string subresults = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelSubResults;
        public string Subresults
        {
            get { return subresults; }
            set
            {
                if (subresults != value)
                {
                    subresults = value;
                    OnPropertyChanged(nameof(Subresults));
                }
            }
        }

        string parameters = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelParameters;
        public string Parameters
        {
            get { return parameters; }
            set
            {
                if (parameters != value)
                {
                    parameters = value;
                    OnPropertyChanged(nameof(Parameters));
                }
            }
        }

        string status = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelStatus;
        public string MeasStatus
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    OnPropertyChanged(nameof(MeasStatus));
                }
            }
        }

        string nodevice = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelNoDeviceFound;
        public string NoDevice
        {
            get { return nodevice; }
            set
            {
                if (nodevice != value)
                {
                    nodevice = value;
                    OnPropertyChanged(nameof(NoDevice));
                }
            }
        }

        string numofMeas = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelNumberOfMeas;
        public string NumofMeas
        {
            get { return numofMeas; }
            set
            {
                if (numofMeas != value)
                {
                    numofMeas = value;
                    OnPropertyChanged(nameof(NumofMeas));
                }
            }
        }

        string readytoconn = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelReadyToConnect;
        public string Readytoconn
        {
            get { return readytoconn; }
            set
            {
                if (readytoconn != value)
                {
                    readytoconn = value;
                    OnPropertyChanged(nameof(Readytoconn));
                }
            }
        }

        string connected = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelConnected;
        public string Connected
        {
            get { return connected; }
            set
            {
                if (connected != value)
                {
                    connected = value;
                    OnPropertyChanged(nameof(Connected));
                }
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name only when a caller omits it. Every call in this class
        /// passes the property name explicitly, so the attribute is not what picks the name here.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Json Parse
        /// <summary>
        /// Shape of language.json when it is read back. SaveJson writes the enum without a string
        /// converter, so the file holds its integer value, which matches this int property.
        /// </summary>
        public class LanguageClass
        {
            public int SelectedLanguage { get; set; }
        }

        /// <summary>
        /// Only English and Deutsch are offered in LanguageCollection and mapped to a culture name.
        /// The other members let a firmware language byte be cast to this enum and printed by name,
        /// as CreateCertificate does.
        /// </summary>
        public enum Language
        {
            English = 0,
            Deutsch = 1,
            LNGIDX_F = 2,
            LNGIDX_E = 3,
            LNGIDX_NL = 4,
            LNGIDX_P = 5,
            LNGIDX_I = 6
        }

        private ObservableCollection<Language> _languageCollection = new ObservableCollection<Language> { Language.English, Language.Deutsch };
        private Language _selectedLanguage;
        public ObservableCollection<Language> LanguageCollection
        {
            get
            {
                return _languageCollection;
            }
        }
        /// <summary>
        /// Bound to the language selector. Changing it applies the culture, persists the choice and
        /// updates the view in one step.
        /// </summary>
        public Language SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                // Order matters: the culture and the labels change first, then the choice is
                // written to disk, then the selector is notified. Assigning the same value does
                // nothing, including no file write.
                if (_selectedLanguage != value)
                {
                    _selectedLanguage = value;
                    SetLanguage();
                    SaveJson();
                    OnPropertyChanged(nameof(SelectedLanguage));
                }
            }
        }
        /// <summary>
        /// Reassigns every label from the resource class, whose Culture SetLanguage has just
        /// changed. Labels whose text comes out the same raise no notification.
        /// </summary>
        private void SetTranslations()
        {
            SoftwareName = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelSoftwareName;
            ClearAll = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelClearAll;
            Download = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelDownload;
            Export = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelExport;
            Certificate = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelCertificate;
            Date = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelDate2;
            MeasSystem = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelSystem;
            Name = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelName;
            CustomerID = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelCustomerID;
            LocationID = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelLocationID;
            ObjectID = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelObjectID;
            Subresults = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelSubResults;
            Parameters = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelParameters;
            MeasStatus = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelStatus;
            NoDevice = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelNoDeviceFound;
            NumofMeas = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelNumberOfMeas;
            Readytoconn = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelReadyToConnect;
            Connected = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelConnected;
        }

        /// <summary>
        /// Applies _selectedLanguage to the resource class and then refreshes all labels, so
        /// callers need only set the field or the property.
        /// </summary>
        private void SetLanguage()
        {
            string language = "";
            // Only the two offered languages map to a culture name; any other member leaves the
            // string empty.
            switch (_selectedLanguage)
            {
                case Language.English:
                    language = "en-US";
                    break;
                case Language.Deutsch:
                    language = "de-DE";
                    break;
            }
            // The resource class's Culture governs every later lookup through it. That includes
            // the message box texts shown by OpenPort and the download status texts in this class.
            Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.Culture = new CultureInfo(language);
            SetTranslations();
        }
        /// <summary>
        /// Writes an object with the single member SelectedLanguage to language.json, creating the
        /// folder first when it is missing. Both branches write the same file and replace any
        /// earlier content; for example, choosing Deutsch stores the value 1.
        /// </summary>
        private void SaveJson()
        {
            string commonpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            JsonSerializer serializer = new JsonSerializer();
            serializer.Converters.Add(new JavaScriptDateTimeConverter());
            serializer.NullValueHandling = NullValueHandling.Include;
            string targetpath = commonpath + "\\AdvancedPelsaRix\\";

            if (!Directory.Exists(targetpath))
            {
                Directory.CreateDirectory(targetpath);
                var fileLanguage = Path.Combine(targetpath, "language.json");

                var language = new { SelectedLanguage };

                using (StreamWriter sw = new StreamWriter(fileLanguage))
                {
                    serializer.Serialize(sw, language);
                }

            }
            else if (Directory.Exists(targetpath))
            {
                var fileLanguage = Path.Combine(targetpath, "language.json");
                var language = new { SelectedLanguage };
                using (StreamWriter sw = new StreamWriter(fileLanguage))
                {
                    serializer.Serialize(sw, language);
                }
            }
        }
        /// <summary>
        /// Falls back to English when no file exists. English is also the field's default value, so
        /// loading English does not run the setter and the file is not rewritten; the culture is
        /// set below either way.
        /// </summary>
        public void LoadJson()
        {
            Language selectedLanguage = Language.English;
            string commonpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var LanguageFile = commonpath + "\\AdvancedPelsaRix\\language.json";

            // Without the file, selectedLanguage keeps its English default.
            if ((File.Exists(LanguageFile)))
            {
                using (StreamReader reader = new StreamReader(LanguageFile))
                using (JsonTextReader jsonReader = new JsonTextReader(reader))
                {
                    // The stored integer is cast straight to Language, so a file holding 1 yields
                    // Deutsch. Assigning it below then runs the setter, which applies and saves
                    // it.
                    LanguageClass languageClass = (LanguageClass)new JsonSerializer().Deserialize(reader, typeof(LanguageClass));

                    selectedLanguage = (Language)languageClass.SelectedLanguage;
                }
            }

            SelectedLanguage = selectedLanguage;
            SetLanguage();
        }

        #endregion

        /// <summary>
        /// Construction order: restore the language, create a parser, detect and probe the adapter,
        /// then show the software version.
        /// </summary>
        public MainPageViewModel()
        {

            // Runs first so the resource culture is already set when the port scan below shows a
            // message box.
            LoadJson();
            // A parser exists even when no adapter is found. FindAndInitPortForLANTELIN replaces
            // it with one built for the detected adapter type.
            lantelin_parse = new LANTELIN_Parse(IS_CY);
            RefreshPorts(null);

            //set software version
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            SoftwareVersion = "v" + fvi.FileVersion;

        }

        /// <summary>
        /// Detects the adapter, configures the baud rate and probes the instrument once.
        /// </summary>
        private void FindAndInitPortForLANTELIN()
        {
            // Both flags are reset first, so a rescan after the adapter is unplugged does not keep
            // the earlier adapter type.
            IS_CY = false;
            IS_FTDI = false;
            PortFinder iport = new PortFinder("Cypress");
            List<string> AvailablePorts = iport.GetPortCandidates();
            PortFinder iport_ftdi = new PortFinder("Ftdi");
            List<string> AvailablePorts_ftdi = iport_ftdi.GetPortCandidates();

            // The IS_CY search wins when both searches find ports, and only the first candidate of
            // the winning list is used. BaudRate gets two leading spaces for display, while the
            // numeric rate goes to the communication singleton.
            if (AvailablePorts.Count > 0)
            {
                IS_CY = true;
                SelectedCOMPort = AvailablePorts.First();
                int baudrate = 100000;
                BaudRate = "  " + baudrate.ToString();
                PelviRen.Communication.LantelinCommunication.Instance.SetBaudRate(baudrate);
            }
            else if (AvailablePorts_ftdi.Count > 0)
            {
                IS_FTDI = true;
                SelectedCOMPort = AvailablePorts_ftdi.First();
                int baudrate = 115200;
                BaudRate = "  " + baudrate.ToString();
                PelviRen.Communication.LantelinCommunication.Instance.SetBaudRate(baudrate);
            }



            // OpenPort reads the record count and the model, then the port is closed again. Status
            // stays Connected when the count was accepted, so the download steps reopen the port
            // themselves.
            if (IS_CY || IS_FTDI)
            {
                lantelin_parse = new LANTELIN_Parse(IS_CY);
                OpenPort(null);
                PelviRen.Communication.LantelinCommunication.Instance.closePort();
            }
            else Status = ConnectionStatus.ReadyToConnect;

        }


        /// <summary>
        /// Record count reported by the instrument. OpenPort sets it to 0 when it is outside 1 to
        /// 1000, and the download loop and the progress figures divide by it.
        /// </summary>
        private int _numOfRecords;
        public int NumOfRecords
        {
            get { return _numOfRecords; }
            set
            {
                _numOfRecords = value;
                OnPropertyChanged("NumOfRecords");
            }
        }

        private string _model = "";
        public string Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        private string _brand = "";
        public string Brand
        {
            get { return _brand; }
            set
            {
                _brand = value;
                OnPropertyChanged("Brand");
            }
        }

        private string _deviceName = "";
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                OnPropertyChanged("DeviceName");
            }
        }

        private string _serial = "";
        public string Serial
        {
            get { return _serial; }
            set
            {
                _serial = value;
                OnPropertyChanged("Serial");
            }
        }

        private string _calibDate = "";
        public string CalibDate
        {
            get { return _calibDate; }
            set
            {
                _calibDate = value;
                OnPropertyChanged("CalibDate");
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
        private double _progressValue = 0;
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {

                _progressValue = value;
                OnPropertyChanged(nameof(ProgressValue));
            }
        }

        private string _transferInfo;
        public string TransferInfo
        {
            get
            {
                return _transferInfo;
            }
            set
            {
                _transferInfo = value;
                OnPropertyChanged(nameof(TransferInfo));
            }
        }

        private LANTELINTestCertWrapper _certificateWrapper;

        /// <summary>
        /// Header checkbox. Setting it pushes the same value to every row's IsChecked, and does
        /// nothing to rows when no records are loaded.
        /// </summary>
        private bool _isAllChecked = true;
        public bool IsAllChecked
        {
            get
            {
                return _isAllChecked;
            }
            set
            {
                _isAllChecked = value;
                if (_lantelinRecords != null)
                {
                    for (int i = 0; i < _lantelinRecords.Count; i++)
                    {
                        _lantelinRecords[i].IsChecked = _isAllChecked;
                    }
                }
                OnPropertyChanged(nameof(IsAllChecked));
            }
        }


        #region command
        /// <summary>
        /// Each command is created on first access and cached. Its CanExecute predicate reads
        /// _status and, for opening, the selected port.
        /// </summary>
        private DelegateCommand openPortCommand;
        public DelegateCommand OpenPortCommand
        {
            get
            {
                if (openPortCommand == null)
                {
                    openPortCommand = new DelegateCommand(o => { OpenPort(o); }, o => CanOpenPort());
                }

                return openPortCommand;
            }
        }

        /// <summary>
        /// Opens the selected port if needed, reads the record count and, when the count is usable,
        /// reads the model. Every failure ends in ReadyToConnect.
        /// </summary>
        private void OpenPort(object o)
        {
            // Status is set before the attempt; each failure path below overwrites it with
            // ReadyToConnect.
            Status = ConnectionStatus.Connected;
            // A port that is already open is reused rather than opened again.
            bool result = PelviRen.Communication.LantelinCommunication.Instance.IsPortOpen();
            if (!result)
            {
                result = PelviRen.Communication.LantelinCommunication.Instance.openPort(SelectedCOMPort);
            }
            if (result)
            {
                Status = ConnectionStatus.Connected;
                NumOfRecords = lantelin_parse.getNumOfRec();

                // A count of 0 or above 1000 is treated as no usable records; for example, 0 and
                // 1001 both end here with the count zeroed. A count of 1000 is accepted and leads
                // to SetModel.
                if (NumOfRecords == 0 || NumOfRecords > 1000)
                {
                    NumOfRecords = 0;
                    MessageBox.Show(Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelNoRecords, Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelInfo, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    Status = ConnectionStatus.ReadyToConnect;
                }
                else
                    SetModel();
            }
            else
            {
                MessageBox.Show(Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelErrorOpeningPort);
                Status = ConnectionStatus.ReadyToConnect;
            }
        }

        /// <summary>
        /// Opening is allowed only when not already connected and a port name is selected.
        /// </summary>
        private bool CanOpenPort()
        {
            if (_status == ConnectionStatus.Connected)
            {
                return false;
            }
            if (string.IsNullOrEmpty(_selectedCOMPort))
            {
                return false;
            }
            return true;

        }

        private DelegateCommand closePortCommand;
        public DelegateCommand ClosePortCommand
        {
            get
            {
                if (closePortCommand == null)
                {
                    closePortCommand = new DelegateCommand(o => { ClosePort(o); }, o => CanClosePort());
                }

                return closePortCommand;
            }
        }

        /// <summary>
        /// Closes the port and returns to ReadyToConnect. It is also called after a failed
        /// download, before the ports are rescanned.
        /// </summary>
        private void ClosePort(object o)
        {
            PelviRen.Communication.LantelinCommunication.Instance.closePort();
            Status = ConnectionStatus.ReadyToConnect;
            // When the port reports closed, the entries of the existing port array are set to null
            // in place and the selection is cleared. CanOpenPort therefore stays false until
            // RefreshPorts selects a port again.
            if (!PelviRen.Communication.LantelinCommunication.Instance.IsPortOpen())
            {
                Array.Clear(COMPorts, 0, COMPorts.Length);
                SelectedCOMPort = null;
            }
            {
                // Asks WPF's CommandManager to raise RequerySuggested, so buttons bound to
                // commands re-check CanExecute after the status change.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private bool CanClosePort()
        {
            return true;
        }

        private DelegateCommand clearCommand;

        public DelegateCommand ClearCommand
        {
            get
            {
                if (clearCommand == null)
                {
                    clearCommand = new DelegateCommand(o => { ClearResults(o); }, o => CanClearResults());
                }

                return clearCommand;
            }
        }

        /// <summary>
        /// Replaces the collection instead of clearing it, so the binding gets PropertyChanged for
        /// LANTELINRecords. Models is left as it was.
        /// </summary>
        private void ClearResults(object o)
        {

            LANTELINRecords = new ObservableCollection<LANTELINTestWrapper>();
        }

        private bool CanClearResults()
        {
            if (_lantelinRecords == null || _lantelinRecords.Count == 0)
                return false;

            return true;
        }

        private DelegateCommand refreshCOMPortsCommand;
        public DelegateCommand RefreshCOMPortsCommand
        {
            get
            {
                if (refreshCOMPortsCommand == null)
                {
                    refreshCOMPortsCommand = new DelegateCommand(o => { RefreshPorts(o); }, o => CanRefreshPorts());
                }

                return refreshCOMPortsCommand;
            }
        }
        /// <summary>
        /// Public so it can run at startup and after a failed download. It rescans the port names
        /// and then retries adapter detection, which may open the port and show message boxes.
        /// </summary>
        public void RefreshPorts(object o)
        {

            COMPorts = Communication.LantelinCommunication.scanPorts();

            FindAndInitPortForLANTELIN();

        }

        /// <summary>
        /// Refreshing is blocked while connected or transferring, so detection cannot reopen or
        /// replace the parser during a transfer.
        /// </summary>
        private bool CanRefreshPorts()
        {
            if (_status == ConnectionStatus.Connected || _status == ConnectionStatus.TransferInProgress)
            {
                return false;
            }
            return true;
        }


        private DelegateCommand createCertificateCommand;
        public DelegateCommand CreateCertificateCommand
        {
            get
            {
                if (createCertificateCommand == null)
                {
                    createCertificateCommand = new DelegateCommand(o => { CreateCertificate(o); }, o => CanCreateCertificate());
                }

                return createCertificateCommand;
            }
        }

        /// <summary>
        /// Builds the certificate from the selected rows and the instrument data, then opens the
        /// certificate page as a modal dialog.
        /// </summary>
        private void CreateCertificate(object o)
        {
            var newPage = new CertificatePage();
            ObservableCollection<LANTELIN_TestModel> testModels = new ObservableCollection<LANTELIN_TestModel>();
            // Only rows that are both checked and enabled go onto the certificate.
            // CanCreateCertificate requires just one checked row.
            foreach (var record in _lantelinRecords)
            {
                if (record.IsChecked && record.IsEnabled)
                    testModels.Add(record.GetModel());
            }
            // fwVersion is in hundredths: 121 becomes 1.21 after division by 100f and F2
            // formatting. fwLanguage is cast to Language and printed by name, so 1 gives Deutsch;
            // a byte outside the enum prints as its number.
            LANTELIN_InstrumentInfoModel instrumentInfoModel = new LANTELIN_InstrumentInfoModel()
            {
                CalibrationDate = CalibDate,
                InstrumentSerialNumber = Serial,
                InstrumentBrand = Brand,
                InstrumentType = Model,
                DeviceName = DeviceName,
                InstrumentLanguage = ((Language)fwLanguage).ToString(),
                InstrumentFirmwareVersion = (fwVersion / 100f).ToString("F2")
            };
            _certificateWrapper = new LANTELINTestCertWrapper(testModels, instrumentInfoModel);
            string commonpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // certificate.json sits in the same folder as language.json and, when present, is read
            // as a CertificatePageViewModel holding earlier page settings.
            var filePath = commonpath + "\\AdvancedPelsaRix\\certificate.json";

            // Reading data from file if exists
            CertificatePageViewModel jsonModel = null;
            if ((File.Exists(filePath)))
            {
                using (StreamReader file = File.OpenText(filePath))
                {
                    var serializer = new JsonSerializer
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
                    };
                    // AllowNonPublicDefaultConstructor lets Json.NET build the view model through
                    // a non-public parameterless constructor.
                    jsonModel = (CertificatePageViewModel)serializer.Deserialize(file, typeof(CertificatePageViewModel));
                }
            }

            //in case file doesn't exist or user has deleted cert recods
            if (jsonModel != null)
            {
                // The stored settings are kept, but the wrapper and the result rows are replaced
                // with the current selection.
                jsonModel.SetWrapper(_certificateWrapper);
                jsonModel.SetRecords(new ObservableCollection<LANTELINTestRowWrapper>(_certificateWrapper.resultRows));
                // File.Exists returns false for null or empty paths as well. A logo or signature
                // that was never set, or whose file is gone, therefore falls back to the built-in
                // pack URI image.
                if (!File.Exists(jsonModel.Logo))
                {
                    jsonModel.Logo = "pack://application:,,,/Images/Logo.png";
                }
                if (!File.Exists(jsonModel.CustomerSignature))
                {
                    jsonModel.CustomerSignature = "pack://application:,,,/Images/default_signature1.png";
                }
                if (!File.Exists(jsonModel.ExaminerSignature))
                {
                    jsonModel.ExaminerSignature = "pack://application:,,,/Images/default_signature2.png";
                }

            }
            else
            {
                jsonModel = new CertificatePageViewModel(_certificateWrapper);
            }
            // Called on both paths before the page is bound. ShowDialog blocks until the
            // certificate window is closed.
            jsonModel.FillDataReceivedFromInstrument();
            newPage.DataContext = jsonModel;
            newPage.ShowDialog();
        }

        private bool CanCreateCertificate()
        {
            if (_lantelinRecords == null || _lantelinRecords.Count == 0 || !_lantelinRecords.Any(o => o.IsChecked))
                return false;
            return true;
        }

        private DelegateCommand downloadMeasurementsCommand;
        public DelegateCommand DownloadMeasurementsCommand
        {
            get
            {
                if (downloadMeasurementsCommand == null)
                {
                    downloadMeasurementsCommand = new DelegateCommand(o => { DownloadMeasurementsAsync(o); }, o => CanDownloadMeasurements());
                }

                return downloadMeasurementsCommand;
            }
        }

        /// <summary>
        /// Download flow: clear the list, read the instrument info, read every record, then show
        /// them. Both reading steps run on worker tasks, and any failure ends by closing and
        /// rescanning the port.
        /// </summary>
        private async void DownloadMeasurementsAsync(object o)
        {
            if (_lantelinRecords != null && _lantelinRecords.Count > 0)
            {
                LANTELINRecords.Clear();
            }
            IsLoading = true;
            Status = ConnectionStatus.TransferInProgress;

            // Progress<T> captures the UI synchronization context here, so reports from the worker
            // tasks update ProgressValue on the UI thread.
            IProgress<double> progress = new Progress<double>(x =>
            {
                ProgressValue = x; // this callback will execute for each progress callback.
            });

            TransferInfo = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelGettingInfo;
            if (await Task.Run(() => getInfo(progress)))
            {
                TransferInfo = Properties.Resources.ResourceExcelTemplate.ResourcesExcelTemplate.LabelDownloading;

                ProgressValue = 0;
                // Primes the bar with one record's share; for example, 50 records give 1 / 50 *
                // 100 = 2.
                ProgressValue = 1 / Convert.ToDouble(_numOfRecords) * 100;

                await Task.Run(() => getAllRecords(progress));

                // Runs even when the loop stopped early, so any records read before a failed
                // exchange are still listed.
                FillModels();
                IsLoading = false;
                ProgressValue = 0;
                // A failed exchange has already set ReadyToConnect, which stays.
                if (Status == ConnectionStatus.TransferInProgress)
                    Status = ConnectionStatus.Connected;
            }
            else
            {
                // getInfo failed, either because the port did not open or because a read threw.
                // The port is closed and detection runs again.
                IsLoading = false;
                TransferInfo = string.Empty;
                ClosePort(null);
                RefreshPorts(null);
            }
        }


        /// <summary>
        /// Download needs Connected. Because the status changes to TransferInProgress at the start,
        /// the command cannot be started twice at once.
        /// </summary>
        private bool CanDownloadMeasurements()
        {
            if (_status == ConnectionStatus.Connected)
                return true;
            return false;

        }

        private DelegateCommand exportToCsvCommand;
        public DelegateCommand ExportToCsvCommand
        {
            get
            {
                if (exportToCsvCommand == null)
                {
                    exportToCsvCommand = new DelegateCommand(o => { ExportToCsv(o); }, o => CanExportToCsv());
                }

                return exportToCsvCommand;
            }
        }

        /// <summary>
        /// Asks for a target file and exports only when the dialog is confirmed.
        /// </summary>
        private void ExportToCsv(object o)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Choose File Location";
            saveFileDialog.Filter = "CSV Files (*.csv)|*.csv";

            if (saveFileDialog.ShowDialog() == true)
            {
                _csv = new CsvLog();
                // Writes the whole Models collection from the last download, not just the checked
                // rows; the checked state only enables the command.
                _csv.ExportRecordsCsv(Models.ToList(), saveFileDialog.FileName);
            }

        }

        private bool CanExportToCsv()
        {
            if (_lantelinRecords == null || _lantelinRecords.Count == 0 || !_lantelinRecords.Any(o => o.IsChecked))
                return false;
            return true;
        }


        #endregion



        #region  Binding Properties
        private string[] _comPorts;

        public string[] COMPorts
        {
            get { return _comPorts; }
            set
            {
                _comPorts = value;
                OnPropertyChanged(nameof(COMPorts));
            }
        }

        private string _baudRate;

        public string BaudRate
        {
            get { return _baudRate; }
            set
            {
                _baudRate = value;
                OnPropertyChanged(nameof(BaudRate));
            }
        }

        private string _selectedCOMPort;

        public string SelectedCOMPort
        {
            get { return _selectedCOMPort; }
            set
            {
                _selectedCOMPort = value;
                OnPropertyChanged(nameof(SelectedCOMPort));
            }
        }

        public enum ConnectionStatus
        {
            [Display(Name = "Connected")]
            Connected = 1,

            [Display(Name = "Ready To Connect...")]
            ReadyToConnect = 2,

            [Display(Name = "Transfer in progress...")]
            TransferInProgress = 3
        }

        /// <summary>
        /// Starts at ReadyToConnect. The setter notifies on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        private ConnectionStatus _status = ConnectionStatus.ReadyToConnect;
        public ConnectionStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        private ObservableCollection<LANTELINTestWrapper> _lantelinRecords;

        public ObservableCollection<LANTELINTestWrapper> LANTELINRecords
        {
            get { return _lantelinRecords; }
            set
            {
                _lantelinRecords = value;
                OnPropertyChanged(nameof(LANTELINRecords));
            }
        }

        /// <summary>
        /// RecordNumber is written into each model itself, so the third becomes "3.". Each model is
        /// then wrapped in a new LANTELINTestWrapper and added to a fresh collection.
        /// </summary>
        private void FillModels()
        {
            LANTELINRecords = new ObservableCollection<LANTELINTestWrapper>();
            for (int i = 0; i < Models.Count; i++)
            {
                var ScanData = Models[i];
                ScanData.RecordNumber = (i + 1).ToString() + ".";

                LANTELINTestWrapper record = new LANTELINTestWrapper(ScanData);
                LANTELINRecords.Add(record);
            }
        }


        #endregion
        /// <summary>
        /// Reads the embedded resource PelviRen.Models.DemoJson.json as a list of test models. Any
        /// failure inside the try, including a missing resource stream, shows a message and returns
        /// null.
        /// </summary>
        private List<LANTELIN_TestModel> LoadDemoJson()
        {
            List<LANTELIN_TestModel> testModels = null;

            Assembly _assembly = Assembly.GetExecutingAssembly();
            string _demoFile = "PelviRen.Models.DemoJson.json";

            using (Stream _demoStream = _assembly.GetManifestResourceStream(_demoFile))
            {
                try
                {
                    testModels = JsonConvert.DeserializeObject<List<LANTELIN_TestModel>>(new System.IO.StreamReader(_demoStream).ReadToEnd());
                }
                catch
                {
                    System.Windows.MessageBox.Show("Error in Json file ", "Info", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                }
            }
            return testModels;
        }



        /// <summary>
        /// Runs on a worker task. Each record gets its own read message, whose address comes from
        /// getRecAddress with the first address, the index and the record length; the received raw
        /// bytes are then loaded into the parser to produce one test model.
        /// </summary>
        private async Task getAllRecords(IProgress<double> progress)
        {
            PelviRen.Communication.LantelinCommunication.Instance.openPort(SelectedCOMPort);
            this.Models = new ObservableCollection<LANTELIN_TestModel>();

            for (int index = 0; index < NumOfRecords; index++)
            {
                Communication.LantelinCommunication.Instance.snd = new ReadMsg();
                Communication.LantelinCommunication.Instance.next_message = Communication.LantelinCommunication.Instance.snd.createRead(lantelin_parse.getRecAddress(lantelin_parse.LantelinInputModel.first_address, index, lantelin_parse.LantelinInputModel.length), Packet.DataType.RAW, lantelin_parse.LantelinInputModel.length);
                if (lantelin_parse.SendAndReceive(156))
                {
                    // Parser values are cleared before each record's bytes are loaded.
                    lantelin_parse.Clear_Values();
                    byte[] arr = (byte[])Communication.LantelinCommunication.Instance.rcv.GetRealData();
                    lantelin_parse.Set_Values(arr);
                    this.Models.Add(lantelin_parse.Get_TestModel());
                    // Reports the share of records done; for example, the 5th of 20 records
                    // reports 25.
                    progress.Report((index + 1) /Convert.ToDouble(_numOfRecords)  * 100);
                }
                else
                {

                    // The first failed exchange stops the loop, and the records read so far stay
                    // in Models. ReadyToConnect tells DownloadMeasurementsAsync not to restore
                    // Connected.
                    MessageBox.Show("Error in communication");
                    Status = ConnectionStatus.ReadyToConnect;
                    break;
                }

            }



            // Reached after both a full loop and a break, so the port is closed either way.
            PelviRen.Communication.LantelinCommunication.Instance.closePort();
        }

        /// <summary>
        /// Reads the firmware version, language, special version, calibration date and serial into
        /// fields and properties. Returns true only when the port opened and no read threw.
        /// </summary>
        private async Task<bool> getInfo(IProgress<double> progress)
        {
            bool result = PelviRen.Communication.LantelinCommunication.Instance.openPort(SelectedCOMPort);
            bool infoOk = false;
            if (result)
            {
                try
                {
                    fwVersion = lantelin_parse.getFWversion();
                    lantelin_parse.Load_LANTELIN_Json(fwVersion);
                    // Integer progress steps: 10 * 100 / 50 = 20, followed by 40, 60 and 80, with
                    // 100 at the end.
                    progress.Report((10 * 100) / 50);
                    // Versions 0 and 65535 skip the further reads but still return true, leaving
                    // the language, special version, calibration date and serial as they were.
                    if ((fwVersion != 0) && (fwVersion != 65535))
                    {
                        //FW ok
                        fwLanguage = lantelin_parse.getLanguage();
                        progress.Report((20 * 100) / 50);
                        fwSpecialVersion = lantelin_parse.getFWspecialVersion();
                        progress.Report((30 * 100) / 50);

                        // Calibration date and serial are read only from firmware 121 upward,
                        // which shows as 1.21 on the certificate. Older firmware gets empty
                        // strings.
                        if (fwVersion >= 121)
                        {
                            CalibDate = lantelin_parse.getCalibDate();
                            progress.Report((40 * 100) / 50);
                            Serial = lantelin_parse.getSerialNumber();
                        }
                        else
                        {
                            CalibDate = "";
                            Serial = "";
                        }
                    }
                    progress.Report(100);
                    PelviRen.Communication.LantelinCommunication.Instance.closePort();
                    infoOk = true;
                }
                catch (Exception e)
                {
                    // Any exception from the reads sets ReadyToConnect, shows its message and
                    // returns false, so the caller closes and rescans the port.
                    Status = ConnectionStatus.ReadyToConnect;
                    MessageBox.Show(e.Message);
                    return infoOk;
                }
            }
            else
            {
                Status = ConnectionStatus.ReadyToConnect;
            }
            return infoOk;
        }

        /// <summary>
        /// Reads the model code into the field and splits it into the bound device name, brand and
        /// model text.
        /// </summary>
        private void SetModel()
        {
            model = lantelin_parse.getModel();

            DeviceName = GetDeviceName(model, out string brand, out string modelName);
            Brand = brand;
            Model = modelName;
        }

        public string GetDeviceName(UInt32 model, out string Brand, out string Model)
        {
            string deviceName;
            // One specific model code maps to a fixed brand and type, and any other code gets the
            // generic test-device strings. In both cases the device name is the brand and the type
            // joined by a space.
            if (model == 510202)
            {
                deviceName = "PELSARIX TV 456";


                Brand = "PELSARIX";
                Model = "TV 456";

            }
            else
            {
                deviceName = "LANTELIN Test device";
                
                Brand = "LANTELIN";
                Model = "Test device";

            }
            return deviceName;
        }
    }
}
