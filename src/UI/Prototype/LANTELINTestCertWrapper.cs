/*
 * Builds a bindable summary of one certificate from a set of test records and the instrument
 * details. The constructor copies the instrument fields, picks the newest earth-resistance record
 * and the newest voltage record, and then calls FillProperties, which derives the summary values
 * from those two records only. It then splits all records into groups that share Customer,
 * Location and Toid, and wraps each group in a numbered row. Setters raise PropertyChanged with
 * their own property name so that bound views refresh.
 */
using PelviRen.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PelviRen.UI.Prototype
{
    public class LANTELINTestCertWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Kept so that DeviceName, FirmwareVersion and Language read it on every get instead of
        /// holding copies, so those three never raise change notifications.
        /// </summary>
        private LANTELIN_InstrumentInfoModel info;

        private string _brand = "";
        private string _type = "";
        private string _serial = "";
        private string _calibDate = "";

        /// <summary>
        /// Stays null when no record has the matching function code, and FillProperties then skips
        /// that part.
        /// </summary>
        LANTELIN_TestModel _modelEarth;
        LANTELIN_TestModel _modelVoltage;

        string _ordinalNumber;

        string _voltageLN;
        string _voltageLL;
        string _freq;
        string _system;
        string _earthResistance;

        /// <summary>
        /// Holds one row per Customer/Location/Toid group, numbered from 1 in the order SortModels
        /// returns the groups.
        /// </summary>
        public List<LANTELINTestRowWrapper> resultRows;

        public LANTELINTestCertWrapper(ObservableCollection<LANTELIN_TestModel> models, LANTELIN_InstrumentInfoModel info)
        {
            this.info = info;

            CalibDate = info.CalibrationDate;
            Serial = info.InstrumentSerialNumber;
            Brand = info.InstrumentBrand;
            Type = info.InstrumentType;

            var earthModels = models.Where(k => k.FunctionCode == RecordTypes.FactoryRecordType.FuncType.LANTELIN_EARTH_RES).ToList();
            if (earthModels.Count > 0)
            {
                // DateTime strings are parsed in day/month order under en-GB. A string that does
                // not parse throws a FormatException, which stops construction. If several records
                // share the latest time, OrderByDescending is stable, so the first of them in
                // input order wins.
                _modelEarth = earthModels.OrderByDescending(o => Convert.ToDateTime(o.DateTime, new CultureInfo("en-GB"))).FirstOrDefault();
            }

            var voltageModels = models.Where(k => k.FunctionCode == RecordTypes.FactoryRecordType.FuncType.LANTELIN_VOLTAGE).ToList();
            if (voltageModels.Count > 0)
            {
                _modelVoltage = voltageModels.OrderByDescending(o => Convert.ToDateTime(o.DateTime, new CultureInfo("en-GB"))).FirstOrDefault();
            }

            // This must run after _modelEarth and _modelVoltage are chosen, because it reads only
            // those two records.
            FillProperties();

            // Receives every record, not just the two chosen above, so rows cover all function
            // codes.
            List<List<LANTELIN_TestModel>> sortedModels = SortModels(models);
            resultRows = new List<LANTELINTestRowWrapper>();

            // Numbering starts at 1 and goes up by one per group.
            int i = 1;
            foreach (var model in sortedModels)
            {
                var row = new LANTELINTestRowWrapper(model);
                row.OrdinalNumber = i.ToString();
                resultRows.Add(row);
                i++;
            }
        }

        private void FillProperties()
        {
            if (_modelEarth != null)
            {
                // When there is no subresult named "Re", EarthResistance is left null.
                if (_modelEarth.Subresults.Where(k => k.Name == "Re").FirstOrDefault() != null)
                {
                    EarthResistance = _modelEarth.Subresults.Where(k => k.Name == "Re").FirstOrDefault().Value;
                }
            }

            if (_modelVoltage != null)
            {
                var voltageLN = _modelVoltage.Subresults.Where(k => k.Name == "U L-N").FirstOrDefault().Value;
                var voltageLN_rotation = _modelVoltage.Subresults.Where(k => k.Name == "Rotation").FirstOrDefault().Value;

                // Parsing uses the current culture. If the reading is not numeric, neither voltage
                // property is set, but Freq and System are still assigned below.
                if (Double.TryParse(voltageLN, out Double doubleLN))
                {
                    // A rotation of "---" means the reading is taken as line-to-neutral.
                    // Line-to-line is then that value times 1.732 (about √3), cut toward zero by
                    // the int cast: 230 gives 398.36, which becomes 398. Any other rotation value
                    // treats the reading as line-to-line and divides instead: 400 gives 230.94,
                    // which becomes 230. The derived value loses its fraction, while the measured
                    // value keeps the original text.
                    if (voltageLN_rotation == "---")
                    {
                        VoltageLN = voltageLN;
                        VoltageLL = ((int)(doubleLN * 1.732)).ToString();
                    }
                    else
                    {
                        VoltageLL = voltageLN;
                        VoltageLN = ((int)(doubleLN / 1.732)).ToString();
                    }
                }

                Freq = _modelVoltage.Subresults.Where(k => k.Name == "Freq").FirstOrDefault().Value;
                System = _modelVoltage.System;
            }
        }

        /// <summary>
        /// Nothing in this class sets it, and it is not filled from the records.
        /// </summary>
        public string OrdinalNumber
        {
            get
            {
                return _ordinalNumber;
            }
            set
            {
                _ordinalNumber = value;
                OnPropertyChanged("OrdinalNumber");
            }
        }
        #region TopPart

        public string Brand
        {
            get
            {
                return _brand;
            }
            set
            {
                _brand = value;
                OnPropertyChanged("Brand");
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public string Serial
        {
            get
            {
                return _serial;
            }
            set
            {
                _serial = value;
                OnPropertyChanged("Serial");
            }
        }

        public string CalibDate
        {
            get
            {
                return _calibDate;
            }
            set
            {
                _calibDate = value;
                OnPropertyChanged("CalibDate");
            }
        }

        /// <summary>
        /// Reads straight from the instrument info each time, with no setter and no notification.
        /// </summary>
        public string DeviceName
        {
            get
            {
                return info.DeviceName;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return info.InstrumentFirmwareVersion;
            }
        }

        public string Language
        {
            get
            {
                return info.InstrumentLanguage;
            }
        }

        #endregion

        #region bottomPart

        public string VoltageLN
        {
            get
            {
                return _voltageLN;
            }
            set
            {
                _voltageLN = value;
                OnPropertyChanged("VoltageLN");
            }
        }

        public string VoltageLL
        {
            get
            {
                return _voltageLL;
            }
            set
            {
                _voltageLL = value;
                OnPropertyChanged("VoltageLL");
            }
        }

        public string Freq
        {
            get
            {
                return _freq;
            }
            set
            {
                _freq = value;
                OnPropertyChanged("Freq");
            }
        }

        public string System
        {
            get
            {
                return _system;
            }
            set
            {
                _system = value;
                OnPropertyChanged("System");
            }
        }

        public string EarthResistance
        {
            get
            {
                return _earthResistance;
            }
            set
            {
                _earthResistance = value;
                OnPropertyChanged("EarthResistance");
            }
        }

        #endregion

        /// <summary>
        /// Builds nested groups by Customer, then Location within each customer, then Toid within
        /// each location, and flattens them into one list of record lists. Records are not
        /// reordered. GroupBy keeps the first-appearance order of keys and the input order within
        /// each group. Null keys form a group of their own. For example, records A(c1,l1,t1),
        /// B(c2,l1,t1) and C(c1,l1,t1) give [[A,C],[B]].
        /// </summary>
        private static List<List<LANTELIN_TestModel>> SortModels(ObservableCollection<LANTELIN_TestModel> testModels)
        {
            List<List<LANTELIN_TestModel>> sortedItemModels = new List<List<LANTELIN_TestModel>>();
            List<IGrouping<string, LANTELIN_TestModel>> companyModels = testModels.GroupBy(l => l.Customer).ToList();
            foreach (var companyModel in companyModels)
            {
                List<IGrouping<string, LANTELIN_TestModel>> locationModels = companyModel.GroupBy(l => l.Location).ToList();
                foreach (var locationModel in locationModels)
                {
                    List<IGrouping<string, LANTELIN_TestModel>> toidModels = locationModel.GroupBy(l => l.Toid).ToList();
                    foreach (var toidModel in toidModels)
                    {
                        // Copies the group into a plain list, so each row gets a list of its own
                        // rather than the grouping object.
                        List<LANTELIN_TestModel> models = new List<LANTELIN_TestModel>();
                        foreach (var testModel in toidModel)
                        {
                            models.Add(testModel);
                        }
                        sortedItemModels.Add(models);
                    }
                }
            }

            return sortedItemModels;
        }
    }
}
