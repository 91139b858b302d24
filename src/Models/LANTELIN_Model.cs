/*
 * Plain data shapes for instrument details and for one test with its parameters and subresults,
 * evaluated through LANTELIN_Eval values. LANTELIN_TestModel also holds FunctionCode as a FuncType
 * next to the Function string, and its only logic is a joined date-time string.
 */
using System.Collections.Generic;
using static PelviRen.RecordTypes.FactoryRecordType;
using static PelviRen.RecordTypes.LANTELIN_Type_Res_Eval;

namespace PelviRen.Models
{
    public class LANTELIN_InstrumentInfoModel
    {
        public string InstrumentBrand { get; set; }
        public string InstrumentType { get; set; }
        public string DeviceName { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string CalibrationDate { get; set; }
        public string InstrumentFirmwareVersion { get; set; }
        public string InstrumentLanguage { get; set; }
    }
    public class LANTELIN_TestModel
    {
        public string RecordNumber { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        /// <summary>
        /// Computed on each read from Date and Time joined by one space, with no setter. If both
        /// are null, C# concatenation treats them as empty and the result is a single space.
        /// </summary>
        public string DateTime { get { return Date + " " + Time; } }
        public string Customer { get; set; }
        public string Location { get; set; }
        public string Toid { get; set; }
        public string System { get; set; }
        public string Function { get; set; }
        public FuncType FunctionCode { get; set; }
        public string SubFunction { get; set; }
        public string GlobalResult { get; set; }
        public LANTELIN_Eval GlobalEval { get; set; }
        public List<ParameterModel> Parameters { get; set; }
        public List<SubResultModel> Subresults { get; set; }
        /// <summary>
        /// The instrument fields repeat LANTELIN_InstrumentInfoModel so each test row carries its
        /// instrument details for export.
        /// </summary>
        public string InstrumentBrand { get; set; }
        public string InstrumentType { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string CalibrationDate { get; set; }
        public string InstrumentFirmwareVersion { get; set; }
        public string InstrumentLanguage { get; set; }
    }

    public class ParameterModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
    }
    public class SubResultModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Holds the outcome as a LANTELIN_Eval rather than a bool, matching GlobalEval on the
        /// test.
        /// </summary>
        public LANTELIN_Eval Passed { get; set; }
    }
}
