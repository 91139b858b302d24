/*
 * Checks that LANTELIN test models, either decoded from records or built by hand, come out right
 * in each export form: CSV measurement rows, a CSV record log, a certificate wrapper's summary and
 * per-object rows, and an Excel record list written below a template header. Each test writes to
 * its own temp file and reads that file back. The Excel check reads back through ClosedXML. Tests
 * that change static state (CsvLog.root and path, ResourcesExcelTemplate.Culture) save it first
 * and restore it in finally, so later tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using PelviRen.Csv;
using PelviRen.Json;
using PelviRen.Models;
using PelviRen.MSExcel;
using PelviRen.Properties.Resources.ResourceExcelTemplate;
using PelviRen.RecordTypes;
using PelviRen.UI.Prototype;
using Xunit;

namespace PelviRen.Tests
{
    public class ExportTests
    {
        public ExportTests()
        {
            // xUnit builds a new instance for every test, so each test starts under the invariant
            // culture, and expected numbers such as "150.0" keep a point.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        internal static string TempFile(string extension)
        {
            // The "N" format gives 32 hex digits without hyphens, so every call names a new file
            // and tests cannot overwrite each other's output.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// The workbook a document wrote; read through a stream, since the file may be named .xls.
        /// </summary>
        internal static XLWorkbook ReadBack(string file)
        {
            // All bytes are read before the workbook opens, so the file is no longer held open
            // while ClosedXML parses the stream.
            return new XLWorkbook(new MemoryStream(File.ReadAllBytes(file)));
        }

        /// <summary>
        /// Each subresult is written as "Name=Value" and split on '=', so "U L-N=230" gives Name "U
        /// L-N" and Value "230". A string without '=' throws at s[1]. Time, location and system are
        /// fixed, and Parameters stays empty.
        /// </summary>
        static LANTELIN_TestModel Model(FactoryRecordType.FuncType function, string date, string customer, string toid, params string[] subresults)
        {
            return new LANTELIN_TestModel
            {
                FunctionCode = function, Date = date, Time = "10:00:00", Customer = customer, Location = "1", Toid = toid,
                System = "TN/TT",
                Parameters = new List<ParameterModel>(),
                Subresults = subresults.Select(s => s.Split('=')).Select(s => new SubResultModel { Name = s[0], Value = s[1] }).ToList()
            };
        }

        [Fact]
        public void MeasurementsAreExportedOneLineEach()
        {
            LANTELIN_Parse parse = LantelinDownloadTests.Parser("V2");
            var models = new List<LANTELIN_TestModel>();
            // Type codes 2 and 6 give a type A record and an EVSE record, which is the only one
            // that keeps its DC results.
            foreach (byte type in new byte[] { 2, 6 })
            {
                // Clear_Values runs before every Set_Values, so the second record does not inherit
                // fields from the first.
                parse.Clear_Values();
                parse.Set_Values(LantelinDownloadTests.RcdRecord(type));
                models.Add(parse.Get_TestModel());
            }
            string file = TempFile(".csv");

            new CsvLog().ExportRecordsCsv(models, file);

            string[] lines = File.ReadAllLines(file);
            // One label line comes first, then one line for each model, so two models give three
            // lines.
            Assert.Equal(3, lines.Length);
            // Record 7, 15/03/2024 10:15:30, customer 12, location 3 and object 5 all come from
            // the header built by LantelinDownloadTests.Record. The value "A,F G" contains a
            // comma, so it is written in quotes to keep the columns aligned.
            Assert.StartsWith("7,15/03/2024,10:15:30,12,3,5,TN/TT,RCD,Auto,VALIDOK,Type,\"A,F G\",,Current,30,mA,", lines[1]);
            // In the EVSE line the Current column holds the EV type instead of 30 mA.
            Assert.Contains(",Current,RDC-MD 6mA DC,,", lines[2]);
            Assert.Contains(",I+,150.0,A,", lines[1]);
            Assert.Contains(",t1+ DC,30.0,ms", lines[2]);
        }

        [Fact]
        public void RecordLogHasTheLabelsThenTheRecords()
        {
            // These statics decide where Save writes. They are saved here and restored in finally,
            // so a failing assert cannot leave them pointing at a temp folder.
            string root = CsvLog.root, path = CsvLog.path;
            try
            {
                CsvLog.root = Path.GetTempPath();
                CsvLog.path = Guid.NewGuid().ToString("N");
                var order = new List<CsvOrder> { new CsvOrder { label = "Record" }, new CsvOrder { label = "Date" } };

                // Save writes each label followed by a comma on the first line, then the given
                // lines unchanged. The file goes in the folder root combined with path.
                string file = new CsvLog().Save(order, new[] { "1,5.3.2024,", "2,6.3.2024," });

                Assert.Equal(Path.Combine(CsvLog.root, CsvLog.path), Path.GetDirectoryName(file));
                Assert.Equal(new[] { "Record,Date,", "1,5.3.2024,", "2,6.3.2024," }, File.ReadAllLines(file));
            }
            finally
            {
                CsvLog.root = root;
                CsvLog.path = path;
            }
        }

        [Fact]
        public void CertificateTakesTheNewestSupplyReadingsAndNumbersEachObject()
        {
            // Two earth readings on different dates, two voltage readings (one without rotation,
            // one rotating), continuity for 1/1, and one RCD reading of each kind for three
            // customer/object pairs.
            var models = new ObservableCollection<LANTELIN_TestModel>
            {
                Model(FactoryRecordType.FuncType.LANTELIN_EARTH_RES, "02/03/2024", "1", "1", "Re=2.50"),
                Model(FactoryRecordType.FuncType.LANTELIN_EARTH_RES, "01/03/2024", "1", "1", "Re=1.50"),
                Model(FactoryRecordType.FuncType.LANTELIN_VOLTAGE, "03/03/2024", "1", "2", "U L-N=230", "Rotation=---", "Freq=50.0"),
                Model(FactoryRecordType.FuncType.LANTELIN_VOLTAGE, "01/03/2024", "2", "1", "U L-N=400", "Rotation=1-2-3", "Freq=49.9"),
                Model(FactoryRecordType.FuncType.LANTELIN_CONT, "01/03/2024", "1", "1", "R=0.12"),
                Model(FactoryRecordType.FuncType.LANTELIN_RCD, "01/03/2024", "1", "1", "t1+=25.0", "I+=15.0"),
                Model(FactoryRecordType.FuncType.LANTELIN_RCD, "01/03/2024", "1", "2", "t=40.0"),
                Model(FactoryRecordType.FuncType.LANTELIN_RCD, "01/03/2024", "2", "1", "I=18.0", "t=35.0"),
            };
            var info = new LANTELIN_InstrumentInfoModel { InstrumentBrand = "B", InstrumentType = "T", InstrumentSerialNumber = "S1", CalibrationDate = "01/01/2024" };

            var cert = new LANTELINTestCertWrapper(models, info);

            // The earth reading of 02/03 wins over the older one, so the result is 2.50. L-N comes
            // from the newest voltage reading, 230, and L-L is derived from it: 230 × √3 ≈ 398.4
            // shows as "398".
            Assert.Equal(new[] { "2.50", "230", "398", "50.0", "TN/TT" }, new[] { cert.EarthResistance, cert.VoltageLN, cert.VoltageLL, cert.Freq, cert.System });
            // There is one row for each customer/object pair, numbered from 1. Only 1/1 has a
            // continuity reading, so the other rows leave it empty.
            Assert.Equal(new[] { "1 1/1 0.12", "2 1/2 ", "3 2/1 " }, cert.resultRows.Select(r => r.OrdinalNumber + " " + r.Customer + "/" + r.Toid + " " + r.Continuity));
            // RCD Auto gives t1+ and I+, RCD Time only t, RCD Ramp I and t.
            Assert.Equal(new[] { "25.0 15.0", "40.0 ", "35.0 18.0" }, cert.resultRows.Select(r => r.RcdTripTime + " " + r.RcdTripCurrent));

            // A reading with the phases rotating is taken as line to line.
            models.RemoveAt(2);
            // Index 2 is the 230 V reading. The wrapper is built again to see the change. The 400
            // V reading now counts as L-L, and L-N matches 400 / √3 ≈ 230.9 with the fraction
            // dropped.
            cert = new LANTELINTestCertWrapper(models, info);
            Assert.Equal(new[] { "230", "400", "49.9" }, new[] { cert.VoltageLN, cert.VoltageLL, cert.Freq });
        }

        [Fact]
        public void RecordListIsWrittenBelowTheTemplateHeader()
        {
            string file = TempFile(".xls");
            // The values and red arrays have the same shape. The true at [0, 1] marks only the
            // second cell of the first record.
            var values = new[,] { { "1", "5.3.2024" }, { "2", "6.3.2024" } };
            var red = new[,] { { false, true }, { false, false } };

            // The template is looked up under the test output folder, so it must be copied there
            // at build time.
            using (var excel = new Excel(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Template_Eng.xlsx"), 1))
            {
                excel.SaveRecordListFast(file, values, red);
            }

            using (XLWorkbook book = ReadBack(file))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                // Row 1 keeps the template header, and the records start at row 2.
                Assert.Equal("Record", sheet.Cell("A1").GetString());
                Assert.Equal(new[] { "1", "5.3.2024", "2", "6.3.2024" }, new[] { "A2", "B2", "A3", "B3" }.Select(c => sheet.Cell(c).GetString()));
                // The red flag at [0, 1] lands on B2, and A2 keeps its normal colour.
                Assert.Equal(XLColor.Red, sheet.Cell("B2").Style.Font.FontColor);
                Assert.NotEqual(XLColor.Red, sheet.Cell("A2").Style.Font.FontColor);
            }
        }

        [Fact]
        public void LabelsFollowTheChosenLanguage()
        {
            try
            {
                // Setting Culture on the resource class changes which translation the label
                // properties return.
                ResourcesExcelTemplate.Culture = new CultureInfo("de-DE");
                Assert.Equal("Herunterladen", ResourcesExcelTemplate.LabelDownload);
                ResourcesExcelTemplate.Culture = new CultureInfo("en-US");
                Assert.Equal("Download", ResourcesExcelTemplate.LabelDownload);
            }
            finally
            {
                // Null makes the resources follow the thread UI culture again, so later tests get
                // the default labels.
                ResourcesExcelTemplate.Culture = null;
            }
        }
    }
}
