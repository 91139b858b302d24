using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelviRen.Formating;

namespace PelviRen.Json
{
    /// <summary>
    /// One calibration value: its place and limits come from the calibration file; what was read,
    /// what is to be written and whether to send it are kept while the window runs.
    /// </summary>
    public class Rows : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string _readTb;
        private string _writeTb;
        private bool _send;

        public string label { get; set; }
        /// <summary>
        /// Hex, with optional colons: "01:20" is 0x0120.
        /// </summary>
        public string address { get; set; }
        public Packet.DataType type { get; set; }
        public string min { get; set; }
        public string max { get; set; }
        public string @default { get; set; }
        public bool writable { get; set; }

        /// <summary>
        /// The address as an int, the form a reply's address is compared in.
        /// </summary>
        public int addrInt
        {
            get { return Convert.ToInt32(address.Replace(":", ""), 16); }
        }

        public string readTb
        {
            get
            {
                return _readTb;
            }
            set
            {
                _readTb = value;
                OnPropertyChanged("readTb");
            }
        }

        public string writeTb
        {
            get
            {
                return _writeTb;
            }
            set
            {
                _writeTb = value;
                OnPropertyChanged("writeTb");
            }
        }

        public bool send
        {
            get
            {
                return _send;
            }
            set
            {
                _send = value;
                OnPropertyChanged("send");
            }
        }
    }
}
