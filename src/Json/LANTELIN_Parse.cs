/*
 * Decodes LANTELIN instrument records using an embedded JSON layout of header rows and measurement
 * groups with positions and data types. Set_Values fills those rows from a raw record, and
 * Get_Results and Get_TestModel export the first measured group, with line, loop and RCD
 * parameters tidied by the Fix helpers. The same object reads instrument properties at addresses
 * taken from the layout. Each read places a request in the shared LantelinCommunication instance,
 * and SendAndReceive carries it over the CY or FTDI link chosen by IS_CY. For each record, call
 * Clear_Values, then Set_Values, then the getters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using PelviRen.Communication;
using PelviRen.Formating;
using PelviRen.Models;
using PelviRen.RecordTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace PelviRen.Json
{
    /// <summary>
    /// Holds one layout at a time; the constructor sets IS_CY and the layout, which all members
    /// then share.
    /// </summary>
    class LANTELIN_Parse
    {
        /// <summary>
        /// Chooses the transport in SendAndReceive: true uses the ASCII-framed CY path, false uses
        /// the raw FTDI path.
        /// </summary>
        public bool IS_CY;
        string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        /// <summary>
        /// The constructor always loads the V1 layout; callers that know the firmware version must
        /// call Load_Lantelin_Json again to switch to V2.
        /// </summary>
        public LANTELIN_Parse(bool IsCy)
        {
            Load_LANTELIN_Json(1);
            IS_CY = IsCy;
        }

        /// <summary>
        /// Every other member reads addresses or rows from this model, so it must be non-null
        /// before use.
        /// </summary>
        public LANTELIN_JsonInputFileModel LantelinInputModel { get; set; }

        /// <summary>
        /// Firmware version 121 and above selects the V2 layout, everything below uses V1. If the
        /// resource fails to parse, a message box is shown and LantelinInputModel keeps its previous
        /// value, which is null on first load.
        /// </summary>
        public void Load_LANTELIN_Json(int fwVersion)
        {
            Assembly myAssembly = Assembly.GetExecutingAssembly();
            string jsonPath = "PelviRen.files.LANTELIN_Data_LoggerV1.json";
            if(fwVersion >= 121)
            {
                jsonPath = "PelviRen.files.LANTELIN_Data_LoggerV2.json";
            }
            // GetManifestResourceStream returns null for an unknown name; the StreamReader then
            // throws inside the try, so a missing resource also ends in the message box.
            using (var s = myAssembly.GetManifestResourceStream(jsonPath))
            {
                try
                {
                    string str = new System.IO.StreamReader(s).ReadToEnd();

                    this.LantelinInputModel = JsonConvert.DeserializeObject<LANTELIN_JsonInputFileModel>(str);
                }
                catch
                {
                    System.Windows.MessageBox.Show("Error in Json file ", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

            }
        }

        public string getCsvString()
        {
            return LantelinInputModel.ToString();
        }

        /// <summary>
        /// Resets every row value to null and every measured flag to false. Set_Values only ever
        /// sets measured to true, so this must run between records. Otherwise a group measured
        /// earlier would still be picked up by Get_Results and Get_TestModel.
        /// </summary>
        public void Clear_Values() // Not relevant to Json structure, Best to clear values in JSON file itself
        {
            foreach (Row item in LantelinInputModel.record.header)
            {
                item.value = null;
            }

            foreach (Group group in LantelinInputModel.record.groups)
            {
                group.measured = false;

                foreach (Row item in group.results)
                {
                    item.value = null;
                }

                // parametars and eval may be absent from a group, so they are checked for null;
                // results and header are not.
                if (group.parametars != null)
                    foreach (Row item in group.parametars)
                    {
                        item.value = null;
                    }

                if (group.eval != null)
                    foreach (Row item in group.eval)
                    {
                        item.value = null;
                    }
            }
        }

        /// <summary>
        /// Here row.position is a byte index into response (the function code is read as
        /// response[row.position]), unlike the bit offsets used by JsonRecord.
        /// </summary>
        public void Set_Values(byte[] response) // THIS IS TRICKY
        {
            int Read_function = 0;
            int Read_subf = 0;

            FactoryRecordType.DataRecType fnHeader = FactoryRecordType.DataRecType.DNU;


            // First set Header values 

            foreach (Row row in LantelinInputModel.record.header)
            {
                // Every header row is first decoded with its own type; the subfunction row is
                // decoded again below.
                row.value = FactoryRecordType.Interpret(row.type, response, row.position, row.min, row.max);

                // The header must list function before subfunction, because fnHeader is only
                // chosen when the function row is reached; otherwise the subfunction is decoded as
                // DNU.
                if (row.label == "function")
                {
                    Read_function = response[row.position];
                    // Example: if the function byte equals the LANTELIN_LOOP code, the subfunction
                    // row is decoded with the loop subfunction type. A function code not listed
                    // here leaves fnHeader at DNU.
                    switch (Read_function)
                    {
                        case (int)FactoryRecordType.FuncType.LANTELIN_EARTH_RES:
                            fnHeader = FactoryRecordType.DataRecType.LANTELIN_RPE_SUBFUNCTION;
                            break;
                        case (int)FactoryRecordType.FuncType.LANTELIN_CONT:
                            fnHeader = FactoryRecordType.DataRecType.LANTELIN_CONT_SUBFUNCTION;
                            break;
                        case (int)FactoryRecordType.FuncType.LANTELIN_LINE:
                            fnHeader = FactoryRecordType.DataRecType.LANTELIN_LINE_SUBFUNCTION;
                            break;
                        case (int)FactoryRecordType.FuncType.LANTELIN_LOOP:
                            fnHeader = FactoryRecordType.DataRecType.LANTELIN_LOOP_SUBFUNCTION;
                            break;
                        case (int)FactoryRecordType.FuncType.LANTELIN_RCD:
                            fnHeader = FactoryRecordType.DataRecType.LANTELIN_RCD_SUBFUNCTION;
                            break;
                    }
                }

                if (row.label == "subfunction")
                {
                    row.value = FactoryRecordType.Interpret(fnHeader, response, row.position, row.min, row.max);
                    // An empty decode marks the subfunction as -1, so only a group whose
                    // subfunction_code is -1 can then match.
                    if (row.value == "")
                    {
                        Read_subf = -1;
                    }
                    else
                    {
                        Read_subf = response[row.position];
                    }
                }
            }

            // Now set remaining values

            int cnt = LantelinInputModel.record.groups.Count();

            for (int i = 0; i < cnt; i++)
            {
                // A group counts as measured only when both its codes equal the header bytes;
                // every matching group is marked and decoded, not just the first.
                if ((Read_function == LantelinInputModel.record.groups[i].function_code) && (Read_subf == LantelinInputModel.record.groups[i].subfunction_code))
                {
                    LantelinInputModel.record.groups[i].measured = true;
                    if (LantelinInputModel.record.groups[i].parametars != null)
                    {
                        foreach (Row row in LantelinInputModel.record.groups[i].parametars)
                        {
                            row.value = FactoryRecordType.Interpret(row.type, response, row.position, row.min, row.max);
                        }
                    }

                    foreach (Row row in LantelinInputModel.record.groups[i].results)
                    {
                        row.value = FactoryRecordType.Interpret(row.type, response, row.position, row.min, row.max);
                    }

                    if (LantelinInputModel.record.groups[i].eval != null)
                    {
                        foreach (Row row in LantelinInputModel.record.groups[i].eval)
                        {
                            row.value = FactoryRecordType.Interpret(row.type, response, row.position, row.min, row.max);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies every header row, then the results and filtered parameters of the first measured
        /// group; eval rows are not exported.
        /// </summary>
        public LANTELIN_RecordForExcel Get_Results() // Get Results to store them or to send to Excel or something
        {
            LANTELIN_RecordForExcel recordForExcel = new LANTELIN_RecordForExcel();

            foreach (Row row in LantelinInputModel.record.header)
            {
                recordForExcel.header.results.Add(new LANTELIN_ExcelRow());
                // Each row is appended first and then filled through the last index of the list.
                recordForExcel.header.results[recordForExcel.header.results.Count - 1].name = row.name;
                recordForExcel.header.results[recordForExcel.header.results.Count - 1].value = row.value;
                recordForExcel.header.results[recordForExcel.header.results.Count - 1].unit = row.unit;
                recordForExcel.header.results[recordForExcel.header.results.Count - 1].evaluation = row.evaluation;
            }

            int cnt = LantelinInputModel.record.groups.Count();

            for (int i = 0; i < cnt; i++)
            {
                if (LantelinInputModel.record.groups[i].measured)
                {
                    recordForExcel.test_result.name = LantelinInputModel.record.groups[i].name;

                    foreach (Row row in LantelinInputModel.record.groups[i].results)
                    {
                        recordForExcel.test_result.results.Add(new LANTELIN_ExcelRow());
                        recordForExcel.test_result.results[recordForExcel.test_result.results.Count - 1].name = row.name;
                        recordForExcel.test_result.results[recordForExcel.test_result.results.Count - 1].value = row.value;
                        recordForExcel.test_result.results[recordForExcel.test_result.results.Count - 1].unit = row.unit;
                        recordForExcel.test_result.results[recordForExcel.test_result.results.Count - 1].evaluation = row.evaluation;
                    }

                    // A measured group without parameters ends the loop after its result rows have
                    // been copied.
                    if (LantelinInputModel.record.groups[i].parametars == null)
                        break;

                    foreach (Row row in LantelinInputModel.record.groups[i].parametars)
                    {
                        // For a line or loop group whose first parameter is Type, "off" skips
                        // Time, Current and Limit and "custom" skips Time and Current. Type is
                        // read from parametars[0], so it must be the first parameter for this
                        // filter to apply.
                        if (
                           (LantelinInputModel.record.groups[i].function_code == (int)FactoryRecordType.FuncType.LANTELIN_LINE || LantelinInputModel.record.groups[i].function_code == (int)FactoryRecordType.FuncType.LANTELIN_LOOP)
                           && LantelinInputModel.record.groups[i].parametars[0].name == "Type"
                           && LantelinInputModel.record.groups[i].parametars[0].value == "off"
                           && (row.name == "Time" || row.name == "Current" || row.name == "Limit")
                        )
                            continue;

                        if ((LantelinInputModel.record.groups[i].function_code == (int)FactoryRecordType.FuncType.LANTELIN_LINE || LantelinInputModel.record.groups[i].function_code == (int)FactoryRecordType.FuncType.LANTELIN_LOOP)
                            && LantelinInputModel.record.groups[i].parametars[0].name == "Type"
                            && LantelinInputModel.record.groups[i].parametars[0].value == "custom"
                            && (row.name == "Time" || row.name == "Current")
                        )
                            continue;

                        recordForExcel.test_result.parametars.Add(new LANTELIN_ExcelRow());
                        recordForExcel.test_result.parametars[recordForExcel.test_result.parametars.Count - 1].name = row.name;
                        recordForExcel.test_result.parametars[recordForExcel.test_result.parametars.Count - 1].value = row.value;
                        recordForExcel.test_result.parametars[recordForExcel.test_result.parametars.Count - 1].unit = row.unit;
                        recordForExcel.test_result.parametars[recordForExcel.test_result.parametars.Count - 1].evaluation = row.evaluation;
                    }
                    // We can assume only 1 item was measured
                    break;
                }
            }

            return recordForExcel;
        }
        
        public LANTELIN_TestModel Get_TestModel() // Get Results to store it on DB or something
        {
            LANTELIN_TestModel testRecord = new LANTELIN_TestModel();

            List<Row> rows = LantelinInputModel.record.header;

            // Each of these labels must exist in the header: FirstOrDefault returns null for a
            // missing label, and reading .value on it then throws NullReferenceException.
            testRecord.RecordNumber = rows.Where(o => o.label == "record_number")
                                          .FirstOrDefault()
                                          .value;
            testRecord.Date = rows.Where(o => o.label == "date")
                                          .FirstOrDefault()
                                          .value;
            testRecord.Time = rows.Where(o => o.label == "time")
                                          .FirstOrDefault()
                                          .value;
            testRecord.Customer = rows.Where(o => o.label == "customer")
                                          .FirstOrDefault()
                                          .value;
            testRecord.Location = rows.Where(o => o.label == "location")
                                          .FirstOrDefault()
                                          .value;
            testRecord.Toid = rows.Where(o => o.label == "toid")
                                          .FirstOrDefault()
                                          .value;
            testRecord.System = rows.Where(o => o.label == "system")
                                          .FirstOrDefault()
                                          .value;
            testRecord.Function = rows.Where(o => o.label == "function")
                                          .FirstOrDefault()
                                          .value;
            testRecord.SubFunction = rows.Where(o => o.label == "subfunction")
                                          .FirstOrDefault()
                                          .value;
            testRecord.GlobalResult = rows.Where(o => o.label == "globalResultEval")
                                          .FirstOrDefault()
                                          .value;

            LANTELIN_Type_Res_Eval.LANTELIN_Eval globalRes;

            // GlobalEval is only set when the header text matches an LANTELIN_Eval name; otherwise it
            // keeps its default.
            if (Enum.TryParse(testRecord.GlobalResult, out globalRes ))
            {
                testRecord.GlobalEval = globalRes;
            }

            // We will work only with one measured group in JSON
            testRecord.Parameters = new List<ParameterModel>();
            testRecord.Subresults = new List<SubResultModel>();

            int cnt = LantelinInputModel.record.groups.Count();

            for (int i = 0; i < cnt; i++)
            {
                Group group = LantelinInputModel.record.groups[i];
                if (group.measured)
                {
                    int function = group.function_code;
                    int subfunction = group.subfunction_code;
                    // The function code is cast to FuncType for the model; the subfunction stays
                    // an int for the Fix methods.
                    testRecord.FunctionCode = (FactoryRecordType.FuncType)function;

                    foreach (var row in group.results)
                    {
                        SubResultModel subres = new SubResultModel();
                       
                        subres.Name = row.name;
                        subres.Value = row.value;
                        subres.Unit = row.unit;
                        
                        LANTELIN_Type_Res_Eval.LANTELIN_Eval evalRes;

                        if (Enum.TryParse(testRecord.GlobalResult, out evalRes))
                        {
                            subres.Passed = evalRes;
                        }

                        // Called per row because the check needs row.type.
                        FixUnitForFLOAT16_U(row, subres);

                        testRecord.Subresults.Add(subres);
                    }

                    var parameters = group.parametars;

                    // Without parameters the loop ends here, so none of the three Fix methods runs
                    // for that group.
                    if (parameters == null)
                        break;

                    foreach (var row in parameters)
                    {
                        ParameterModel par = new ParameterModel();

                        par.Name = row.name;
                        par.Value = row.value;
                        par.Unit = row.unit;

                        testRecord.Parameters.Add(par);
                    }

                    // Each Fix method looks up the Type parameter in the list left by the step
                    // before it: first the line and loop cleanup, then the RCD Auto subresult
                    // removal, then the RCD EV Type merge.
                    FixLineLoopTypeOffAndCustom(testRecord, function);
                    FixRcdAutoResults(testRecord, function, subfunction);
                    FixRcdResults(testRecord, function, subfunction);

                    break;
                }
            }

            return testRecord;
        }

        private static void FixRcdAutoResults(LANTELIN_TestModel testRecord, int functionCode, int subfunctionCode)
        {
            // For RCD Auto, the DC results only apply when Type is EVSE.
            if(functionCode == (int)FactoryRecordType.FuncType.LANTELIN_RCD && subfunctionCode == (int)LANTELIN_Type_RCD_Subfunction.Type.OPT_RCDAUTO)
            {
                // If there is no Type parameter, all four DC subresults are kept.
                ParameterModel type = testRecord.Parameters.Where(o => o.Name == "Type")
                                                            .FirstOrDefault();
                if (type != null && type.Value != "EVSE")
                {
                    testRecord.Subresults.RemoveAll(o => o.Name == $"t1+ DC");
                    testRecord.Subresults.RemoveAll(o => o.Name == $"t1- DC");
                    testRecord.Subresults.RemoveAll(o => o.Name == $"I+ DC");
                    testRecord.Subresults.RemoveAll(o => o.Name == $"I- DC");
                }
            }
        }

        private static void FixRcdResults(LANTELIN_TestModel testRecord, int functionCode, int subfunctionCode)
        {
            // Applies to RCD except Uc LV, and to loop Rs. For EVSE, the "RCD EV Type" value and
            // unit replace Current, so both parameters must exist in the layout.
            if((functionCode == (int)FactoryRecordType.FuncType.LANTELIN_RCD && subfunctionCode != (int)LANTELIN_Type_RCD_Subfunction.Type.OPT_RCDUCLV)
                || (functionCode == (int)FactoryRecordType.FuncType.LANTELIN_LOOP && subfunctionCode == (int)LANTELIN_Type_Loop_Subfunction.Type.OPT_LOOPRS))
            {
                ParameterModel type = testRecord.Parameters.Where(o => o.Name == "Type")
                                            .FirstOrDefault();

                // Without a Type parameter, the parameters are left unchanged.
                if (type != null)
                {
                    if (type.Value != "EVSE")
                    {
                        // For a non-EVSE type, RCD EV Type is dropped so it is not exported.
                        testRecord.Parameters.RemoveAll(o => o.Name == $"RCD EV Type");
                    }
                    else
                    {
                        ParameterModel current = testRecord.Parameters.Where(o => o.Name == "Current")
                                                                      .FirstOrDefault();
                        ParameterModel rcd_ev_type = testRecord.Parameters.Where(o => o.Name == "RCD EV Type")
                                                                     .FirstOrDefault();
                        // Example: with Type EVSE, Current takes the value and unit of RCD EV
                        // Type, and the RCD EV Type entry is then removed so it is not listed
                        // twice.
                        current.Value = rcd_ev_type.Value;
                        current.Unit = rcd_ev_type.Unit;
                        testRecord.Parameters.Remove(rcd_ev_type);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same Type-based removal as the filter in Get_Results, but on the
        /// ParameterModel list. Here Type is found anywhere in the list rather than only at the
        /// first position; any value other than "off" or "custom" leaves the parameters unchanged.
        /// </summary>
        private static void FixLineLoopTypeOffAndCustom(LANTELIN_TestModel testRecord, int functionCode)
        {
            if (functionCode == (int)FactoryRecordType.FuncType.LANTELIN_LINE || functionCode == (int)FactoryRecordType.FuncType.LANTELIN_LOOP)
            {
                ParameterModel type = testRecord.Parameters.Where(o => o.Name == "Type")
                                                            .FirstOrDefault();
                if(type != null)
                {
                    if (type.Value == "off")
                    {
                        testRecord.Parameters.RemoveAll(o => o.Name == $"Time");
                        testRecord.Parameters.RemoveAll(o => o.Name == $"Current");
                        testRecord.Parameters.RemoveAll(o => o.Name == $"Limit");
                    }

                    if (type.Value == "custom")
                    {
                        testRecord.Parameters.RemoveAll(o => o.Name == $"Time");
                        testRecord.Parameters.RemoveAll(o => o.Name == $"Current");
                    }
                }
            }
        }

        /// <summary>
        /// For LANTELIN_FLOAT16_U results whose text contains "no unit prefix", the marker is cut
        /// from the value and every "m" is removed from the unit, so "mA" becomes "A".
        /// </summary>
        private static void FixUnitForFLOAT16_U(Row row, SubResultModel subres)
        {
            if(row.type == FactoryRecordType.DataRecType.LANTELIN_FLOAT16_U)
            {
                if(subres.Value.Contains("no unit prefix"))
                {
                    subres.Value = subres.Value.Replace("no unit prefix", "");
                    subres.Unit = subres.Unit.Replace("m", "");
                }
            }
        }

        /// <summary>
        /// The request is built into snd and next_message before SendAndReceive sends it. The reply
        /// is converted from text with Convert.ToUInt16, which throws if it is not a number from 0
        /// to 65535. A failed exchange returns 0.
        /// </summary>
        public UInt16 getNumOfRec()
        {
            UInt16 TotalRec_16 = 0;

            LantelinCommunication.Instance.snd = new ReadMsg();
            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(ConvAddress(LantelinInputModel.total_rec_num_address), Packet.DataType.TotalRecNum, 1);
            if (SendAndReceive(32))
            {
                TotalRec_16 = Convert.ToUInt16(LantelinCommunication.Instance.rcv.GetRealDataToString());
            }

            return TotalRec_16;
        }

        /// <summary>
        /// Reads 4 raw bytes at model_address and combines them with BitConverter in machine byte
        /// order (little-endian on x86 and x64); a failed read returns 0.
        /// </summary>
        public UInt32 getModel()
        {
            UInt32 LANTELIN_Model = 0;

            LantelinCommunication.Instance.snd = new ReadMsg();
            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(ConvAddress(LantelinInputModel.model_address), Packet.DataType.RAW, 4);
            if (SendAndReceive(36))
            {
                LANTELIN_Model = BitConverter.ToUInt32((byte[])LantelinCommunication.Instance.rcv.GetRealData(), 0);
            }

            return LANTELIN_Model;
        }

        /// <summary>
        /// Reads two raw bytes the same way as getModel and returns 0 on failure.
        /// fw_version_address comes from the V1 layout the constructor loads, so it is available
        /// before any switch to V2.
        /// </summary>
        public UInt16 getFWversion()
        {
            UInt16 LANTELIN_FW_Version = 0;

            LantelinCommunication.Instance.snd = new ReadMsg();
            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(ConvAddress(LantelinInputModel.fw_version_address), Packet.DataType.RAW, 2);
            if (SendAndReceive(32))
            {
                LANTELIN_FW_Version = BitConverter.ToUInt16((byte[])LantelinCommunication.Instance.rcv.GetRealData(), 0);
            }

            return LANTELIN_FW_Version;
        }

        /// <summary>
        /// Makes three one-byte reads, one per field. Day and month are zero-padded to two digits
        /// and the year is printed as stored, so bytes 5, 3 and 24 give 05/03/24. A failed read
        /// yields 0.
        /// </summary>
        public string getCalibDate()
        {
            byte byteValD = getByte(LantelinInputModel.calibration_day_address);
            byte byteValM = getByte(LantelinInputModel.calibration_month_address);
            byte byteValY = getByte(LantelinInputModel.calibration_year_address);

            string sVald = byteValD.ToString("00");
            string sValM = byteValM.ToString("00");
            string sValY = byteValY.ToString();

            return sVald + "/" + sValM + "/" + sValY; // yes, it's separated EU style
        }

        /// <summary>
        /// Reads one raw byte from a hex address string and returns 0 when the exchange fails,
        /// which cannot be told apart from a stored 0.
        /// </summary>
        public byte getByte(string address)
        {
            byte byteVal = 0;

            LantelinCommunication.Instance.snd = new ReadMsg();
            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(ConvAddress(address), Packet.DataType.RAW, 1);
            if (SendAndReceive(30))
            {
                byteVal = ((byte[])LantelinCommunication.Instance.rcv.GetRealData())[0];
            }

            return byteVal;
        }

        public byte getLanguage()
        {
            return getByte(LantelinInputModel.language_address);
        }

        /// <summary>
        /// The single byte becomes a char with that code; a failed read returns '\0'.
        /// </summary>
        public char getFWspecialVersion()
        {
            char FW_Version = '\0';

            LantelinCommunication.Instance.snd = new ReadMsg();
            LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(ConvAddress(LantelinInputModel.special_fw_version_address), Packet.DataType.RAW, 1);
            if (SendAndReceive(30))
            {
                FW_Version = Convert.ToChar(((byte[])LantelinCommunication.Instance.rcv.GetRealData())[0]);
            }

            return FW_Version;
        }

        /// <summary>
        /// Skipped when the layout has no serial_address. Up to 10 bytes are read and the text
        /// stops at the first zero byte, so the bytes for "AB12" followed by 0 give "AB12"; with no
        /// zero byte, all 10 are decoded as ASCII.
        /// </summary>
        public string getSerialNumber()
        {
            string sRet = "";
            if (!string.IsNullOrEmpty(LantelinInputModel.serial_address))
            {
                LantelinCommunication.Instance.snd = new ReadMsg();
                LantelinCommunication.Instance.next_message = LantelinCommunication.Instance.snd.createRead(ConvAddress(LantelinInputModel.serial_address), Packet.DataType.RAW, 10);
                if (SendAndReceive(48))
                {
                    byte[] Serial = (byte[])LantelinCommunication.Instance.rcv.GetRealData();

                    int x = 10; // SerialNumber Lenght is 10
                    for (int i = 0; i < Serial.Count(); i++)
                    {
                        if (Serial[i] == 0)
                        {
                            x = i;
                            break;
                        }
                    }

                    sRet = System.Text.Encoding.ASCII.GetString(Serial, 0, x);
                }
            }

            return sRet;
        }

        #region UtilityFunc
        /// <summary>
        /// Parses a hex address, with any "0x" removed, as a 32-bit integer and returns its 4 bytes
        /// in machine order. Example: "0x1000" is 4096, which gives the bytes 00 10 00 00 on
        /// little-endian.
        /// </summary>
        public byte[] ConvAddress(string address)
        {
            return BitConverter.GetBytes(Convert.ToInt32((address.Replace("0x", "")), 16));
        }

        /// <summary>
        /// Returns base_address (hex) plus multi times rec_len as 4 bytes. Example: base "0x100",
        /// multi 3 and rec_len 64 give 256 + 192 = 448.
        /// </summary>
        public byte[] getRecAddress(string base_address, int multi, int rec_len)
        {
            int intAddress = Convert.ToInt32((base_address.Replace("0x", "")), 16);
            int intMulti = multi * rec_len;
            return BitConverter.GetBytes(intAddress + intMulti);
        }

        /// <summary>
        /// Frames the pending request for the CY bridge. An ASCII write command carries the binary
        /// request's length in hex and is followed by the raw bytes; an ASCII read command asks for
        /// expectedResponseLen bytes. Example: a 12-byte request gives "#WriteI2C 22 #L 0C #p", and
        /// 32 expected bytes give "#ReadI2C 22 #L 20 #p".
        /// </summary>
        bool CY_SendAndReceive(int expectedResponseLen)
        {
            if (LantelinCommunication.Instance.IsPortOpen())
            {
                byte[] buffer = LantelinCommunication.Instance.snd.GetBytes();

                string Send_Begin = "#WriteI2C 22 #L ";
                string Send_Len = buffer.Length.ToString("X2");
                string Send_End = " #p"; // #p is used when you receive datam when data is not equal to requested length It makes communication interactive
                byte[] Send_Header = System.Text.Encoding.ASCII.GetBytes(Send_Begin + Send_Len + Send_End);

                var Send_ASCIIdata = new byte[Send_Header.Length + buffer.Length];
                System.Buffer.BlockCopy(Send_Header, 0, Send_ASCIIdata, 0, Send_Header.Length);
                System.Buffer.BlockCopy(buffer, 0, Send_ASCIIdata, Send_Header.Length, buffer.Length);


                string Rcv_Begin = "#ReadI2C 22 #L ";
                string Rcv_Len = expectedResponseLen.ToString("X2");
                string Rcv_End = " #p"; // #p is used when you receive datam when data is not equal to requested length It makes communication interactive
                byte[] Rcv_Header = System.Text.Encoding.ASCII.GetBytes(Rcv_Begin + Rcv_Len + Rcv_End);

                byte[] recBuf = LantelinCommunication.Instance.CY_SndWithRcv(Send_ASCIIdata, Rcv_Header);
                // A null reply returns false without a message; a reply that DataReceived rejects
                // shows a message box first.
                if (recBuf != null)
                {
                    if (LantelinCommunication.Instance.DataReceived(recBuf) == true)
                    {
                        return true;
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("RX Packet incorrect!", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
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
                System.Windows.MessageBox.Show("Port is not open!", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
        }

        /// <summary>
        /// responseLen is used only by the CY path; the FTDI path sends the raw request and takes
        /// whatever reply sndWithRcv returns.
        /// </summary>
        public bool SendAndReceive(int responseLen)
        {
            bool retVal = false;
            if (IS_CY)
            {
                retVal = CY_SendAndReceive(responseLen);
            }
            else
            {
                retVal = FTDI_SendAndReceive();
            }

            return retVal;
        }

        /// <summary>
        /// Sends the raw request bytes without framing, and handles failures the same way as the CY
        /// path.
        /// </summary>
        bool FTDI_SendAndReceive()
        {
            {
                if (LantelinCommunication.Instance.IsPortOpen())
                {
                    byte[] buffer = LantelinCommunication.Instance.snd.GetBytes();

                    byte[] recBuf = LantelinCommunication.Instance.sndWithRcv(buffer);
                    if (recBuf != null)
                    {
                        if (LantelinCommunication.Instance.DataReceived(recBuf) == true)
                        {
                            return true;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("RX Packet incorrect!", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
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
                    System.Windows.MessageBox.Show("Port is not open!", "Info", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return false;
                }
            }
        }
        #endregion
    }

}
