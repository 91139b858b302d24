/*
 * Runs the shipped data files through the program's own parsing and export paths and reads the
 * results back. A PAT record is built bit by bit from the positions the record script assigns,
 * then turned into CSV, JSON and Excel strings in the order the download window uses. The JSON log
 * is then checked against the shipped schema. Other tests write LANTELIN and measurement workbooks
 * and read them back with ClosedXML, and save and reload the serial port settings. Output files
 * land in the base or working folder and are deleted first, so each run proves a fresh write.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using Newtonsoft.Json;
using PelviRen.Documents;
using PelviRen.Formating;
using PelviRen.Json;
using PelviRen.Models;
using PelviRen.Settings;
using Xunit;

namespace PelviRen.Tests
{
    public class DataFilesTests
    {
        public DataFilesTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// A shipped file, where the program's setting names it.
        /// </summary>
        static string Shipped(string setting)
        {
            // The setting holds a path relative to the program folder; a missing key gives null,
            // which Path.Combine rejects with ArgumentNullException.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings[setting]);
        }

        static JsonRecord RecordScript()
        {
            JsonRecord script = JsonConvert.DeserializeObject<JsonRecord>(File.ReadAllText(Shipped("Json_Record_script_Path")));
            // Set_positions must succeed before PatRecord, which writes bits at the positions it
            // fills in.
            Assert.True(script.Check_Json());
            Assert.True(script.Set_positions());
            return script;
        }

        /// <summary>
        /// Record 5 of 15.3.2024, class II, passed; Rpe 0.12 passed, Riso >300 at 500 V failed,
        /// Ileak 0.25 passed, RCD not valid unless asked for: then 40 ms, passed.
        /// </summary>
        static byte[] PatRecord(JsonRecord script, bool rcdValid = false)
        {
            // One entry per record bit, all false, so every field not set below stays zero.
            var bits = new BitArray(script.pat_record.record.length * 8);
            void Put(string label, int value)
            {
                // Single throws unless exactly one section in the whole record has this label, so
                // a renamed or duplicated label fails the test here.
                Section section = script.pat_record.record.structures.SelectMany(s => s.section).Single(s => s.label == label);
                for (int i = 0; i < section.bit_length; i++)
                    bits[section.position_in_structure + i] = (value >> i & 1) == 1;
            }
            Put("Record", 5);
            // 24 goes above bit 9, the month from bit 5 and the day in the low five bits: 24<<9 |
            // 3<<5 | 15 = 12288 + 96 + 15 = 12399, which the CSV shows as 15.3.2024.
            Put("Date", 24 << 9 | 3 << 5 | 15);
            Put("Class", 1);
            Put("Result", 1);
            Put("Rpe Test Valid", 1); Put("Rpe", 12); Put("Rpe Result", 1);
            // The low nine bits carry 300 and the bits above carry 2; the expected output shows
            // these as >300 and 500V.
            Put("Riso Test Valid", 1); Put("Riso", 300 | 2 << 9); Put("Riso Result", 0);
            Put("Ileak Test Valid", 1); Put("Ileak", 25); Put("Ileak Result", 1);
            Put("RCD Test Valid", rcdValid ? 1 : 0); Put("RCD Test", 1); Put("RCD time", 40); Put("RCD Result", 1);
            var bytes = new byte[script.pat_record.record.length];
            // BitArray.CopyTo puts bit 0 in the lowest bit of byte 0, matching the
            // least-significant-first order of Put.
            bits.CopyTo(bytes, 0);
            return bytes;
        }

        /// <summary>
        /// The steps RecordsWindow takes for each downloaded record.
        /// </summary>
        static (string csv, Measurement json, RecordForExcel excel) Download(JsonRecord script, byte[] record)
        {
            script.Set_Values(record);
            script.Check_ValidateOn();
            script.Set_Color();
            // The order matters: CSV and JSON are taken before Check_PassFail and the Excel string
            // after it, so the first two show PASS and FAIL while the Excel values read Yes and
            // No.
            string csv = script.getCsvString();
            Measurement json = script.getJsonMeasurement();
            script.Check_PassFail();
            return (csv, json, script.getExcelString());
        }

        [Fact]
        public void CalibrationFileLoadsAndItsReportIsNamedAfterTheDevice()
        {
            JsonCalibration calibration = JsonConvert.DeserializeObject<JsonCalibration>(File.ReadAllText(Shipped("Calibration_Data_Path")));

            // The device ID is the first row of the first group: a read-only Serial at address
            // 0x10.
            Rows deviceId = calibration.pat_calibration.gui[0].group.rows[0];
            Assert.Equal(Packet.DataType.Serial, deviceId.type);
            Assert.Equal(0x10, deviceId.addrInt);
            Assert.False(deviceId.writable);
            Rows gain = calibration.pat_calibration.gui.SelectMany(g => g.group.rows).Single(r => r.label == "U gain");
            Assert.Equal(new object[] { Packet.DataType.Float, 0x0100, true }, new object[] { gain.type, gain.addrInt, gain.writable });

            deviceId.readTb = "00001234";
            string report = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data_calibration", "Reports", "00001234.json");
            // Deleting first means the read-back proves this call wrote the report; File.Delete
            // does not throw when the file is absent.
            File.Delete(report);
            Assert.True(JsonNetSerializer.SerializeObject(calibration, "00001234"));
            Assert.Equal("00001234", JsonConvert.DeserializeObject<JsonCalibration>(File.ReadAllText(report)).pat_calibration.gui[0].group.rows[0].readTb);
        }

        [Fact]
        public void PatRecordGivesCsvJsonAndExcel()
        {
            JsonRecord script = RecordScript();

            var (csv, json, excel) = Download(script, PatRecord(script));

            // RCD is not valid here, so its fields stay empty at the end of the line.
            Assert.Equal("5,15.3.2024,Class II,PASS,0.12,PASS,500V,>300,FAIL,0.25,PASS,,,,", csv);
            Assert.Equal(new[] { "5", "15.3.2024", "PASS", "Class II" }, new[] { json.record_num, json.date, json.overall_result, json.device_class });
            // VISUAL and FUNCTIONAL steps carry no readings, so only their names are compared.
            Assert.Equal(new[] { "VISUAL", "Rpe 0.12 Ω NOT_USED PASS", "Riso >300 MΩ 500V FAIL", "Ileak 0.25 mA NOT_USED PASS", "FUNCTIONAL" },
                json.test_steps.Select(t => t.name == "VISUAL" || t.name == "FUNCTIONAL" ? t.name : string.Join(" ", t.name, t.value, t.unit, t.param, t.result)));
            // The failed test is red in its value and result, and its result reads "No".
            Assert.Equal(new[] { "5", "15.3.2024", "Class II", "Yes", "0.12", "Yes", "500V", ">300", "No", "0.25", "Yes", "", "", "" }, excel.section.Select(s => s.value));
            // Only the failed Riso value and its result are flagged red.
            Assert.Equal(new[] { "Riso", "Riso Result" }, excel.section.Where(s => s.red_color).Select(s => s.label));
        }

        [Fact]
        public void RecordsLogIsValidAgainstTheSchemaUnlessAFieldIsMissing()
        {
            JsonRecord script = RecordScript();
            var log = new JsonRecordsLog();
            log.measuerements.Add(Download(script, PatRecord(script, rcdValid: true)).json);
            log.setUpHeader("1234", "NOT_USED");
            // The validator opens "Data_records\jsonRecord.schema.json" in the working folder, a
            // path that Mono takes as one file name.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data_records", "jsonRecord.schema.json"), "Data_records\\jsonRecord.schema.json", true);

            string written = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data_records", "Logs", "1234.json");
            File.Delete(written);

            Assert.True(JsonNetSerializer.SerializeRecordsToJson(log, "1234"));
            // With RCD valid, the step is written with its 40 ms reading.
            TestStep rcd = JsonConvert.DeserializeObject<JsonRecordsLog>(File.ReadAllText(written)).measuerements[0].test_steps.Single(t => t.name == "RCD");
            Assert.Equal(new[] { "40", "ms", "PASS" }, new[] { rcd.value, rcd.unit, rcd.result });

            // With a required field removed, SerializeRecordsToJson returns false rather than
            // throwing when the log breaks the schema.
            log.measuerements[0].record_num = null;
            Assert.False(JsonNetSerializer.SerializeRecordsToJson(log, "1234"));
        }

        [Fact]
        public void LantelinRecordIsWrittenBelowTheTemplate()
        {
            // The program opens BaseDirectory + setting; the test host's folder lacks the
            // trailing separator that Windows gives it, so the template is put where that names.
            string asOpened = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["Template_Eng_Path"];
            if (!File.Exists(asOpened))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(asOpened));
                File.Copy(Shipped("Template_Eng_Path"), asOpened);
            }
            LANTELIN_Parse parse = LantelinDownloadTests.Parser("V2");
            byte[] record = LantelinDownloadTests.Record(0x82, 0, 1);
            // The 16 written here is the last value expected in row 3.
            record[24] = 16;
            parse.Set_Values(record);
            string file = ExportTests.TempFile(".xlsx");

            var document = new ExcelType_LANTELIN();
            document.Open();
            // The record starts at column A, row 1, so the title lands in A1, headers in row 2 and
            // values in row 3.
            document.setColumnRow('A', 1);
            document.CreateOneRecord(parse.Get_Results());
            document.Save(file);
            // A file that cannot be written is an error, not a silent loss.
            Assert.ThrowsAny<IOException>(() => document.Save(Path.Combine(file + ".missing", "records.xlsx")));

            using (XLWorkbook book = ExportTests.ReadBack(file))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                Assert.Equal("Record", sheet.Cell("A1").GetString());
                Assert.Equal(new[] { "Date", "Time", "Record number", "System", "Test mode", "Test result", "Type []", "Time [s]", "Current [A]", "Limit [Ω]", "Z [Ω]", "Isc [A]" },
                    sheet.Row(2).Cells(1, 12).Select(c => c.GetString()));
                // Empty and 0.0 cells are filtered out, so only the filled values among the first
                // nine columns are compared.
                Assert.Equal(new[] { "15/03/2024", "10:15:30", "7", "TN/TT", "Line impedance - Line", "FAIL", "16" },
                    sheet.Row(3).Cells(1, 9).Select(c => c.GetString()).Where(v => v != "" && v != "0.0"));
                // F is the Test result column; a FAIL result is written in red.
                Assert.Equal(XLColor.Red, sheet.Cell("F3").Style.Font.FontColor);
            }
        }

        static LANTELIN_RecordForExcel HandMadeRecord(int parameters, int results)
        {
            var record = new LANTELIN_RecordForExcel();
            // Ten header rows, since the documents read header entries up to index 8.
            for (int i = 0; i < 10; i++)
                record.header.results.Add(new LANTELIN_ExcelRow { name = "H" + i, value = "h" + i, evaluation = "e" + i });
            for (int i = 0; i < parameters; i++)
                record.test_result.parametars.Add(new LANTELIN_ExcelRow { name = "P" + i, value = "p" + i, unit = "u" });
            for (int i = 0; i < results; i++)
                record.test_result.results.Add(new LANTELIN_ExcelRow { name = "R" + i, value = "r" + i, unit = "u" });
            return record;
        }

        [Theory]
        [InlineData("Riso", 2, 2)]
        [InlineData("Cont", 1, 2)]
        [InlineData("LowR", 1, 4)]
        [InlineData("Voltage", 0, 5)]
        public void MeasurementDocumentHoldsNamesAndValues(string kind, int parameters, int results)
        {
            LANTELIN_RecordForExcel record = HandMadeRecord(parameters, results);
            string file = ExportTests.TempFile(".xlsx");
            void Create(string path)
            {
                switch (kind)
                {
                    case "Riso": new ExcelType_Riso().CreateOneRecord(record, path, 'B', 2); break;
                    case "Cont": new ExcelType_Continuity_Cont().CreateOneRecord(record, path, 'B', 2); break;
                    case "LowR": new ExcelType_Continuity_LowR().CreateOneRecord(record, path, 'B', 2); break;
                    case "Voltage": new ExcelType_Voltage().CreateOneRecord(record, path, 'B', 2); break;
                }
            }
            Create(file);
            Assert.ThrowsAny<IOException>(() => Create(Path.Combine(file + ".missing", "record.xlsx")));

            using (XLWorkbook book = ExportTests.ReadBack(file))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                // Only header entries 0, 1, 2 and 6 to 8 appear: 7 and 8 are joined as the test
                // mode, and the evaluation of 8 is the test result. Parameter and result units are
                // appended in brackets.
                var names = new[] { "H0", "H1", "H2", "H6", "Test mode", "Test result" }
                    .Concat(Enumerable.Range(0, parameters).Select(i => "P" + i + " [u]"))
                    .Concat(Enumerable.Range(0, results).Select(i => "R" + i + " [u]"));
                var values = new[] { "h0", "h1", "h2", "h6", "h7 - h8", "e8" }
                    .Concat(Enumerable.Range(0, parameters).Select(i => "p" + i))
                    .Concat(Enumerable.Range(0, results).Select(i => "r" + i));
                // From column B on: for Riso with 2 parameters and 2 results that is columns 2 to
                // 11, ten cells, which is six header cells plus four.
                Assert.Equal(names, sheet.Row(2).Cells(2, 7 + parameters + results).Select(c => c.GetString()));
                Assert.Equal(values, sheet.Row(3).Cells(2, 7 + parameters + results).Select(c => c.GetString()));
            }
        }

        [Fact]
        public void PortSettingsAreSavedAndLoadedBack()
        {
            var setting = new UserSetting();
            setting.ComPortSetting.PortNo = 3;
            setting.ComPortSetting.BaudRate = 9600;
            setting.ComPortSetting.Parity = Parity.Even;
            setting.ComPortSetting.StopBits = StopBits.Two;
            try
            {
                XmlSetting.SaveSettingToXml(setting);
                ComPortSetting loaded = XmlSetting.LoadSettingFromXml().ComPortSetting;
                // DataBits is never set here, so the 8 checks that its default survives the round
                // trip.
                Assert.Equal("3 9600 Even Two 8", string.Join(" ", loaded.PortNo, loaded.BaudRate, loaded.Parity, loaded.StopBits, loaded.DataBits));
            }
            finally
            {
                // The settings file is written to the working folder; removing it in finally keeps
                // a failed assertion from leaving it behind for later runs.
                File.Delete("User_Setting.xml");
            }
        }
    }
}
