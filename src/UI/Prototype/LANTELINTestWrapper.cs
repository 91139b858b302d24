/*
 * Adapts one LANTELIN_TestModel for data binding. Most properties read straight through to the
 * model, while Customer, Location and Toid write through to it and raise PropertyChanged.
 * Selection state lives only here, so GetModel hands back the model without IsChecked or
 * IsEnabled. No notification is raised when the model is changed elsewhere, so the grid shows such
 * changes only when it rereads the row.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PelviRen.Models;
using PelviRen.RecordTypes;

namespace PelviRen.UI.Prototype
{
    /// <summary>
    /// One downloaded measurement as a row of the records grid, with the choice whether it goes
    /// onto the certificate.
    /// </summary>
    public class LANTELINTestWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private readonly LANTELIN_TestModel _model;

        /// <summary>
        /// Every row starts selected and enabled.
        /// </summary>
        private bool _isChecked = true;
        private bool _isEnabled = true;

        public LANTELINTestWrapper(LANTELIN_TestModel model)
        {
            _model = model;
        }

        public LANTELIN_TestModel GetModel()
        {
            return _model;
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                // Named explicitly, though CallerMemberName would supply the same string.
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public LANTELIN_Type_Res_Eval.LANTELIN_Eval GlobalEval
        {
            get { return _model.GlobalEval; }
        }

        public FactoryRecordType.FuncType FunctionCode
        {
            get { return _model.FunctionCode; }
        }

        public string RecordNumber
        {
            get { return _model.RecordNumber; }
        }

        /// <summary>
        /// Inside this class DateTime and System name these string properties, so the framework
        /// types of the same names would need a global:: prefix.
        /// </summary>
        public string DateTime
        {
            get { return _model.DateTime; }
        }

        public string Customer
        {
            get { return _model.Customer; }
            set
            {
                // The model itself is changed, so anything else holding it through GetModel sees
                // the new customer at once.
                _model.Customer = value;
                OnPropertyChanged("Customer");
            }
        }

        public string Location
        {
            get { return _model.Location; }
            set
            {
                _model.Location = value;
                OnPropertyChanged("Location");
            }
        }

        public string Toid
        {
            get { return _model.Toid; }
            set
            {
                _model.Toid = value;
                OnPropertyChanged("Toid");
            }
        }

        public string System
        {
            get { return _model.System; }
        }

        public string Function
        {
            get { return _model.Function; }
        }

        public string SubFunction
        {
            get { return _model.SubFunction; }
        }

        public string GlobalResult
        {
            get { return _model.GlobalResult; }
        }

        public List<ParameterModel> Parameters
        {
            get { return _model.Parameters; }
        }

        public List<SubResultModel> Subresults
        {
            get { return _model.Subresults; }
        }
    }
}
