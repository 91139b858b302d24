/*
 * Holds everything the certificate window binds to and raises PropertyChanged on every set so the
 * bindings refresh. Its state comes from three places. The constructor takes the test wrapper and
 * copies its result rows into Records. FillDataReceivedFromInstrument later copies the instrument
 * header and supply readings out of that same wrapper. Save writes the user-edited fields to a
 * JSON file under the common application data folder. Opt-in serialization limits that file to the
 * properties marked JsonProperty, so instrument values and rows never reach it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using PelviRen.UI.Prototype;

namespace PelviRen.Certificate
{
    /// <summary>
    /// The certificate shown by CertificatePage. Only what the user types and picks is saved to
    /// certificate.json, so the next certificate starts from it; the instrument data, the supply
    /// readings and the rows come from the current selection every time.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CertificatePageViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter below raises the
        /// event for itself without spelling it out.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Set by the constructor or SetWrapper; FillDataReceivedFromInstrument dereferences it, so
        /// it must be non-null before that call.
        /// </summary>
        private LANTELINTestCertWrapper _wrapper;
        private ObservableCollection<LANTELINTestRowWrapper> _records;

        /// <summary>
        /// Pack URIs to images built into the application, used until the user picks a file; after
        /// a pick these hold plain file paths, and both forms are saved as they stand.
        /// </summary>
        private string _logo = "pack://application:,,,/Images/Logo.png";
        private string _customerSignature = "pack://application:,,,/Images/default_signature1.png";
        private string _examinerSignature = "pack://application:,,,/Images/default_signature2.png";
        private string _certificateNumber;
        private string _clientName;
        private string _clientAddress;
        private string _installationAddress;
        private string _examinerName;
        /// <summary>
        /// Evaluated when the object is created. In a custom format the slash is the current
        /// culture's date separator, so under a culture that uses dots this yields 15.03.2024
        /// rather than 15/03/2024.
        /// </summary>
        private string _inspectionDate = DateTime.Now.ToString("dd/MM/yyyy");
        private string _comments;

        private string _brand;
        private string _type;
        private string _serial;
        private string _calibDate;
        private string _deviceName;
        private string _firmwareVersion;
        private string _language;
        private string _voltageLN;
        private string _voltageLL;
        private string _freq;
        private string _system;
        private string _earthResistance;

        /// <summary>
        /// For JSON, which fills the saved fields and nothing else.
        /// </summary>
        private CertificatePageViewModel()
        {
        }

        public CertificatePageViewModel(LANTELINTestCertWrapper wrapper)
        {
            SetWrapper(wrapper);
            // The ObservableCollection constructor copies the items into a new collection, so
            // adding or removing rows in the grid leaves wrapper.resultRows as it was; the row
            // objects themselves are shared.
            SetRecords(new ObservableCollection<LANTELINTestRowWrapper>(wrapper.resultRows));
        }

        /// <summary>
        /// The file that holds what the user typed and picked, in the folder CreateCertificate
        /// reads.
        /// </summary>
        public static string FilePath
        {
            // Recomputed on each read; the folder is machine-wide, not per user, so every user of
            // the machine shares one saved certificate.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AdvancedPelsaRix", "certificate.json"); }
        }

        public void SetWrapper(LANTELINTestCertWrapper wrapper)
        {
            _wrapper = wrapper;
        }

        public void SetRecords(ObservableCollection<LANTELINTestRowWrapper> records)
        {
            // Replacing the whole collection raises a change for Records, so a grid bound to it
            // rebinds to the new rows.
            Records = records;
        }

        /// <summary>
        /// Copies the instrument header and the supply readings from the wrapper.
        /// </summary>
        public void FillDataReceivedFromInstrument()
        {
            Brand = _wrapper.Brand;
            Type = _wrapper.Type;
            Serial = _wrapper.Serial;
            CalibDate = _wrapper.CalibDate;
            DeviceName = _wrapper.DeviceName;
            FirmwareVersion = _wrapper.FirmwareVersion;
            Language = _wrapper.Language;
            VoltageLN = _wrapper.VoltageLN;
            VoltageLL = _wrapper.VoltageLL;
            Freq = _wrapper.Freq;
            System = _wrapper.System;
            EarthResistance = _wrapper.EarthResistance;
        }

        /// <summary>
        /// Writes the saved fields, creating the folder on first use.
        /// </summary>
        public void Save()
        {
            // CreateDirectory does nothing when the folder exists, and it is needed before the
            // first save because WriteAllText does not create folders.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            // WriteAllText replaces the whole file each time; any failure, such as a denied
            // folder, propagates to the caller, which for the window is its Closing handler.
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(this, Formatting.Indented));
        }

        public ObservableCollection<LANTELINTestRowWrapper> Records
        {
            get { return _records; }
            // Private, so only SetRecords replaces the collection.
            private set { _records = value; OnPropertyChanged(); }
        }

        #region Picked and typed by the user
        /// <summary>
        /// Only properties carrying this attribute are written by Save.
        /// </summary>
        [JsonProperty]
        public string Logo
        {
            get { return _logo; }
            set { _logo = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string CustomerSignature
        {
            get { return _customerSignature; }
            set { _customerSignature = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string ExaminerSignature
        {
            get { return _examinerSignature; }
            set { _examinerSignature = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string CertificateNumber
        {
            get { return _certificateNumber; }
            set { _certificateNumber = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string ClientName
        {
            get { return _clientName; }
            set { _clientName = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string ClientAddress
        {
            get { return _clientAddress; }
            set { _clientAddress = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string InstallationAddress
        {
            get { return _installationAddress; }
            set { _installationAddress = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string ExaminerName
        {
            get { return _examinerName; }
            set { _examinerName = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string InspectionDate
        {
            get { return _inspectionDate; }
            set { _inspectionDate = value; OnPropertyChanged(); }
        }

        [JsonProperty]
        public string Comments
        {
            get { return _comments; }
            set { _comments = value; OnPropertyChanged(); }
        }
        #endregion

        #region From the instrument
        /// <summary>
        /// Properties without JsonProperty, from here down, are skipped by opt-in serialization.
        /// </summary>
        public string Brand
        {
            get { return _brand; }
            set { _brand = value; OnPropertyChanged(); }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged(); }
        }

        public string Serial
        {
            get { return _serial; }
            set { _serial = value; OnPropertyChanged(); }
        }

        public string CalibDate
        {
            get { return _calibDate; }
            set { _calibDate = value; OnPropertyChanged(); }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; OnPropertyChanged(); }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
            set { _firmwareVersion = value; OnPropertyChanged(); }
        }

        public string Language
        {
            get { return _language; }
            set { _language = value; OnPropertyChanged(); }
        }

        public string VoltageLN
        {
            get { return _voltageLN; }
            set { _voltageLN = value; OnPropertyChanged(); }
        }

        public string VoltageLL
        {
            get { return _voltageLL; }
            set { _voltageLL = value; OnPropertyChanged(); }
        }

        public string Freq
        {
            get { return _freq; }
            set { _freq = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Inside this class a bare System names this property, not the namespace, so framework
        /// types here are reached through using directives.
        /// </summary>
        public string System
        {
            get { return _system; }
            set { _system = value; OnPropertyChanged(); }
        }

        public string EarthResistance
        {
            get { return _earthResistance; }
            set { _earthResistance = value; OnPropertyChanged(); }
        }
        #endregion
    }
}
