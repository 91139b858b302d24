using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PelviRen.Models;
using PelviRen.RecordTypes;

namespace PelviRen.UI.Prototype
{
    /// <summary>
    /// One line of the certificate: the object tested, made from the records of one customer,
    /// location and object, with the reading of each kind of test and the overall result.
    /// </summary>
    public class LANTELINTestRowWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private readonly List<LANTELIN_TestModel> _models;

        string _ordinalNumber;

        /// <summary>
        /// models must hold at least one record, all of one customer, location and object.
        /// </summary>
        public LANTELINTestRowWrapper(List<LANTELIN_TestModel> models)
        {
            _models = models;
        }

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

        public string Customer
        {
            get { return _models[0].Customer; }
        }

        public string Location
        {
            get { return _models[0].Location; }
        }

        public string Toid
        {
            get { return _models[0].Toid; }
        }

        public string Continuity
        {
            get { return Reading(FactoryRecordType.FuncType.LANTELIN_CONT, "R"); }
        }

        public string Insulation
        {
            get { return Reading(FactoryRecordType.FuncType.LANTELIN_RISO, "Riso"); }
        }

        public string LineImpedance
        {
            get { return Reading(FactoryRecordType.FuncType.LANTELIN_LINE, "Z"); }
        }

        public string LoopImpedance
        {
            get { return Reading(FactoryRecordType.FuncType.LANTELIN_LOOP, "Z"); }
        }

        public string ShortCircuitCurrent
        {
            get { return Reading(FactoryRecordType.FuncType.LANTELIN_LOOP, "Isc"); }
        }

        public string RcdTripTime
        {
            get { string time = Reading(FactoryRecordType.FuncType.LANTELIN_RCD, "t1+"); return time != "" ? time : Reading(FactoryRecordType.FuncType.LANTELIN_RCD, "t"); }
        }

        public string RcdTripCurrent
        {
            get { string current = Reading(FactoryRecordType.FuncType.LANTELIN_RCD, "I+"); return current != "" ? current : Reading(FactoryRecordType.FuncType.LANTELIN_RCD, "I"); }
        }

        /// <summary>
        /// FAIL when any record of the object failed, PASS otherwise.
        /// </summary>
        public string Result
        {
            get { return _models.Any(m => m.GlobalEval == LANTELIN_Type_Res_Eval.LANTELIN_Eval.VALIDNOK) ? "FAIL" : "PASS"; }
        }

        /// <summary>
        /// The named subresult, with its unit, of the first record of that test; empty when the
        /// object has none.
        /// </summary>
        private string Reading(FactoryRecordType.FuncType function, string subresult)
        {
            SubResultModel reading = _models.Where(m => m.FunctionCode == function && m.Subresults != null)
                                            .SelectMany(m => m.Subresults)
                                            .FirstOrDefault(s => s.Name == subresult);
            return reading == null ? "" : (reading.Value + " " + reading.Unit).Trim();
        }
    }
}
