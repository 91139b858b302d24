/*
 * Checks how LANTELIN_Parse turns a 64-byte stored record into a test model and an Excel record,
 * using a JSON layout embedded in the assembly (V1 or V2). Record builds the shared header. Put
 * writes a 16-bit value low byte first, followed by a flags byte. RcdRecord and LineRecord fill in
 * the fields of two functions. Each test calls Set_Values and then reads Get_TestModel or
 * Get_Results, and Clear_Values must run between records on the same parser. Samples gives bytes
 * and expected text for every field type, so one theory can check every function/subfunction group
 * in both layouts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Newtonsoft.Json;
using PelviRen.Json;
using PelviRen.Models;
using PelviRen.RecordTypes;
using Xunit;

namespace PelviRen.Tests
{
    public class LantelinDownloadTests
    {
        public LantelinDownloadTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// The parser with its embedded layout read as Load_LANTELIN_Json reads it; its
        /// constructor cannot run here, since that method names a message box.
        /// </summary>
        internal static LANTELIN_Parse Parser(string version)
        {
            // No constructor runs, so every field keeps its default value. Only LantelinInputModel
            // is filled in, which is all that the decode methods under test read here.
            var parse = (LANTELIN_Parse)FormatterServices.GetUninitializedObject(typeof(LANTELIN_Parse));
            // The version is part of the resource name. A version with no embedded file has no
            // stream, and reading it fails.
            using (var s = typeof(LANTELIN_Parse).Assembly.GetManifestResourceStream("PelviRen.files.LANTELIN_Data_Logger" + version + ".json"))
            {
                parse.LantelinInputModel = JsonConvert.DeserializeObject<LANTELIN_JsonInputFileModel>(new StreamReader(s).ReadToEnd());
            }
            return parse;
        }

        /// <summary>
        /// A 64-byte record: number 7 of 15/03/2024 10:15:30, customer 12, location 3, object 5,
        /// TN/TT, with the given function, subfunction and evaluation byte.
        /// </summary>
        internal static byte[] Record(byte function, byte subfunction, byte eval)
        {
            // Byte 0 holds the record number, 7.
            var r = new byte[64];
            r[0] = 7;
            // The year is stored as an offset from 1970, so 54 means 2024. Then come month and
            // day.
            r[2] = 2024 - 1970; r[3] = 3; r[4] = 15;
            // The time is stored seconds first, so 30, 15, 10 reads back as 10:15:30.
            r[5] = 30; r[6] = 15; r[7] = 10;
            r[8] = 12; r[10] = 3; r[12] = 5;
            // The value 1 decodes as "TN/TT", as EarthRecordDecodesToItsValues checks.
            r[14] = 1;
            // An eval byte of 3 decodes to VALIDOK.
            r[15] = function; r[16] = subfunction; r[17] = eval;
            return r;
        }

        static string Parameters(LANTELIN_TestModel model)
        {
            // Trim drops the trailing space when a parameter has no unit, so "off" does not become
            // "off ".
            return string.Join(";", model.Parameters.Select(p => p.Name + "=" + (p.Value + " " + p.Unit).Trim()));
        }

        static void Put(byte[] record, int position, ushort value, byte flags)
        {
            // The low byte comes first, so 1234 (0x04D2) is stored as D2 04.
            record[position] = (byte)value;
            record[position + 1] = (byte)(value >> 8);
            record[position + 2] = flags;
        }

        internal static byte[] RcdRecord(byte typeCode)
        {
            // Function 0x84 with subfunction 2 is RCD "Auto".
            byte[] r = Record(0x84, 2, 3);
            // Code 2 decodes to "A,F G" and code 6 to "EVSE". Bit 0 stays clear, which reads as
            // positive polarity.
            r[18] = (byte)(typeCode << 1); // type, polarity in bit 0
            r[19] = 2;                      // 30 mA
            r[20] = 2;                      // RDC-MD 6mA DC
            // 123 with flags 0 reads as 12.3, one decimal.
            Put(r, 22, 123, 0);             // Uc 12.3 V
            Put(r, 25, 250, 1);             // t1+ 25.0 ms
            Put(r, 31, 1500, 0x21);         // I+ 150.0, no unit prefix
            Put(r, 37, 300, 1);             // t1+ DC 30.0 ms
            return r;
        }

        static byte[] LineRecord(string type)
        {
            byte[] r = Record(0x82, 0, 2);
            // The type is four ASCII characters at bytes 18 to 21. "B16" has only three, so byte
            // 21 stays 0. "   0" decodes to off and "   1" to custom.
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(r, 18);
            r[22] = 4;                      // Time 0.4 s
            r[24] = 16;                     // Current 16 A
            // 287 with flags 2 reads as 2.87, two decimals.
            Put(r, 26, 287, 2);             // Limit 2.87 Ω
            Put(r, 29, 45, 2);              // Z 0.45 Ω
            return r;
        }

        [Theory]
        [InlineData("V1")]
        [InlineData("V2")]
        public void EarthRecordDecodesToItsValues(string version)
        {
            // Each version reads the same bytes through its own layout, and both must agree.
            LANTELIN_Parse parse = Parser(version);
            // Function 0x7F with subfunction 0 is earth resistance "Re".
            byte[] r = Record(0x7F, 0, 3);
            r[18] = 20;                     // Limit 2.0 Ω
            // 1234 with two decimals gives 12.34.
            Put(r, 20, 1234, 0x02);         // Re 12.34 Ω

            parse.Set_Values(r);
            LANTELIN_TestModel model = parse.Get_TestModel();

            Assert.Equal("7", model.RecordNumber);
            Assert.Equal("15/03/2024", model.Date);
            Assert.Equal("10:15:30", model.Time);
            Assert.Equal(new[] { "12", "3", "5", "TN/TT" }, new[] { model.Customer, model.Location, model.Toid, model.System });
            Assert.Equal("Earth resistance", model.Function);
            Assert.Equal(FactoryRecordType.FuncType.LANTELIN_EARTH_RES, model.FunctionCode);
            Assert.Equal("Re", model.SubFunction);
            Assert.Equal("VALIDOK", model.GlobalResult);
            Assert.Equal(LANTELIN_Type_Res_Eval.LANTELIN_Eval.VALIDOK, model.GlobalEval);
            Assert.Equal("Limit=2.0 Ω", Parameters(model));
            SubResultModel re = model.Subresults.First();
            Assert.Equal(new[] { "Re", "12.34", "Ω" }, new[] { re.Name, re.Value, re.Unit });
            Assert.Equal(LANTELIN_Type_Res_Eval.LANTELIN_Eval.VALIDOK, re.Passed);
        }

        [Fact]
        public void RcdOtherThanEvseLosesDcResultsAndEvType()
        {
            LANTELIN_Parse parse = Parser("V2");
            parse.Set_Values(RcdRecord(2));
            LANTELIN_TestModel model = parse.Get_TestModel();

            Assert.Equal("Auto", model.SubFunction);
            // The type A record still carries EV-type and DC bytes. Outside EVSE they are not
            // shown: Current is the 30 mA code.
            Assert.Equal("Type=A,F G;Current=30 mA;Ulimit=50 V", Parameters(model));
            // t1+ DC was written at byte 37 but is dropped for type A.
            Assert.DoesNotContain(model.Subresults, s => s.Name.EndsWith(" DC"));
            // A value without unit prefix loses the milli of its unit.
            SubResultModel current = model.Subresults.Single(s => s.Name == "I+");
            Assert.Equal("150.0 A", current.Value + " " + current.Unit);
        }

        [Fact]
        public void EvseRcdShowsItsEvTypeAsCurrent()
        {
            LANTELIN_Parse parse = Parser("V2");
            parse.Set_Values(RcdRecord(6));
            LANTELIN_TestModel model = parse.Get_TestModel();

            // For EVSE, Current shows the EV type from byte 20 in place of the 30 mA rated
            // current.
            Assert.Equal("Type=EVSE;Current=RDC-MD 6mA DC;Ulimit=50 V", Parameters(model));
            // The DC result kept for EVSE reads 300 with one decimal, giving 30.0.
            Assert.Equal("30.0", model.Subresults.Single(s => s.Name == "t1+ DC").Value);
        }

        [Theory]
        [InlineData("   0", "Type=off")]
        [InlineData("   1", "Type=custom;Limit=2.87")]
        [InlineData("B16", "Type=B16;Time=0.4;Current=16;Limit=2.87")]
        public void LineTypeHidesWhatItDoesNotUse(string type, string parameters)
        {
            LANTELIN_Parse parse = Parser("V1");
            parse.Set_Values(LineRecord(type));

            // "off" keeps only Type, "custom" adds the limit, and a named type such as B16 also
            // shows the time and current its bytes give.
            Assert.Equal(parameters, string.Join(";", parse.Get_TestModel().Parameters.Select(p => p.Name + "=" + p.Value)));
            LANTELIN_RecordForExcel excel = parse.Get_Results();
            Assert.Equal("Line impedance", excel.test_result.name);
            // Get_Results must hide the same parameters as the test model, so the Excel record and
            // the model match.
            Assert.Equal(parameters, string.Join(";", excel.test_result.parametars.Select(p => p.name + "=" + p.value)));
            // Z is a result, not a parameter, so the type never hides it. 45 with flags 2 gives
            // 0.45.
            Assert.Equal("0.45", excel.test_result.results.Single(p => p.name == "Z").value);
        }

        /// <summary>
        /// Bytes for a field of each record type, and the text they decode to. An RCD type byte
        /// holds EVSE with positive polarity, so no result is dropped.
        /// </summary>
        static readonly Dictionary<FactoryRecordType.DataRecType, (byte[] bytes, string text)> Samples = new Dictionary<FactoryRecordType.DataRecType, (byte[], string)>
        {
            // Every field type used by any group in either layout needs an entry here, or the
            // theory throws KeyNotFoundException.
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1] = (new byte[] { 123, 0 }, "12.3"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT8_1] = (new byte[] { 42 }, "4.2"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NK] = (new byte[] { 0xD2, 0x04, 0x02 }, "12.34"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NK_TEMP_PATCH] = (new byte[] { 45, 0, 0 }, "4.5"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_01] = (new byte[] { 250, 0, 1 }, "25.0"),
            [FactoryRecordType.DataRecType.LANTELIN_STRING4] = (new byte[] { (byte)'B', (byte)'1', (byte)'6', 0 }, "B16"),
            [FactoryRecordType.DataRecType.LANTELIN_UINT16] = (new byte[] { 16, 0 }, "16"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_012] = (new byte[] { 45, 0, 2 }, "0.45"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NE] = (new byte[] { 40, 0, 1 }, "4.0"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1GH] = (new byte[] { 0x0B, 0x02, 0 }, "52.3"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_N] = (new byte[] { 0xD2, 0x04, 0x81 }, ">123.4"),
            [FactoryRecordType.DataRecType.LANTELIN_RCD_TYPE] = (new byte[] { 6 << 1 }, "EVSE"),
            [FactoryRecordType.DataRecType.LANTELIN_RCD_POLARITY] = (new byte[] { 6 << 1 }, "pos"),
            [FactoryRecordType.DataRecType.LANTELIN_RCD_CURRENT] = (new byte[] { 2 }, "30"),
            [FactoryRecordType.DataRecType.LANTELIN_RCD_EVTYPE] = (new byte[] { 2 }, "RDC-MD 6mA DC"),
            [FactoryRecordType.DataRecType.LANTELIN_RCD_ULIMIT] = (new byte[] { 1 }, "25"),
            [FactoryRecordType.DataRecType.LANTELIN_RCD_FACTOR] = (new byte[] { 3 }, "x5"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1G] = (new byte[] { 123, 0, 0 }, "12.3"),
            [FactoryRecordType.DataRecType.LANTELIN_FLOAT16_U] = (new byte[] { 0xDC, 0x05, 1 }, "150.0"),
            [FactoryRecordType.DataRecType.LANTELIN_UINT16_OL] = (new byte[] { 0x2C, 0x01, 0 }, "300"),
        };

        [Theory]
        [InlineData(0x7F, 0, "Re")]
        [InlineData(0x7F, 1, "Ro")]
        [InlineData(0x80, 0, "Cont")]
        [InlineData(0x80, 1, "LowΩ")]
        [InlineData(0x80, 2, "LowΩ - Continuous meas. positive pol.")]
        [InlineData(0x80, 3, "LowΩ - Continuous meas. both pol.")]
        [InlineData(0x80, 4, "LowΩ - One shot meas. both pol.")]
        [InlineData(0x82, 0, "Line")]
        [InlineData(0x82, 1, "Voltage drop")]
        [InlineData(0x82, 0x41, "Line LV")]
        [InlineData(0x83, 0, "Loop")]
        [InlineData(0x83, 1, "RCD")]
        [InlineData(0x83, 2, "Rs")]
        [InlineData(0x83, 64, "Loop LV")]
        [InlineData(0x84, 0, "Time")]
        [InlineData(0x84, 1, "Ramp")]
        [InlineData(0x84, 2, "Auto")]
        [InlineData(0x84, 3, "Uc")]
        [InlineData(0x84, 67, "Uc LV")]
        public void EveryTestVariantDecodesToTheValuesItWasMadeFrom(byte function, byte subfunction, string variant)
        {
            // Both layouts must decode every variant the same way.
            foreach (string version in new[] { "V1", "V2" })
            {
                LANTELIN_Parse parse = Parser(version);
                // Single throws if a layout has no group for this pair, or more than one.
                Group group = parse.LantelinInputModel.record.groups.Single(g => g.function_code == function && g.subfunction_code == subfunction);
                byte[] r = Record(function, subfunction, 3);
                // Every parameter and result of the group gets its sample bytes at its own
                // position. Rows whose positions overlapped would overwrite each other.
                foreach (Row row in group.parametars.Concat(group.results))
                    Samples[row.type].bytes.CopyTo(r, row.position);

                parse.Set_Values(r);
                LANTELIN_TestModel model = parse.Get_TestModel();

                Assert.Equal(variant, model.SubFunction);
                // Results must come out in layout order, with layout names and sample texts.
                Assert.Equal(group.results.Select(row => row.name + "=" + Samples[row.type].text), model.Subresults.Select(s => s.Name + "=" + s.Value));
                // Parameters are compared through Get_Results, so the Excel path is covered as
                // well as the model.
                Assert.Equal(group.parametars.Select(row => row.name + "=" + Samples[row.type].text),
                    parse.Get_Results().test_result.parametars.Select(p => p.name + "=" + p.value));
            }
        }

        [Fact]
        public void ClearedLayoutKeepsNothingForTheNextRecord()
        {
            LANTELIN_Parse parse = Parser("V1");
            parse.Set_Values(RcdRecord(2));
            parse.Clear_Values();

            // After clearing, no group stays marked measured and every header value is null.
            Assert.DoesNotContain(parse.LantelinInputModel.record.groups, g => g.measured);
            Assert.All(parse.LantelinInputModel.record.header, h => Assert.Null(h.value));

            // Function 0x85 is the voltage function, built with no subfunction bytes set.
            byte[] voltage = Record(0x85, 0, 2);
            Put(voltage, 18, 230, 0);
            parse.Set_Values(voltage);
            Assert.Equal("Voltage", parse.Get_Results().test_result.name);
            // The empty subfunction shows that "Auto" from the RCD record did not carry over.
            Assert.Equal("", parse.Get_TestModel().SubFunction);
        }

        [Fact]
        public void RecordAddressFollowsTheRecordLength()
        {
            LANTELIN_Parse parse = Parser("V2");
            LANTELIN_JsonInputFileModel layout = parse.LantelinInputModel;

            // The address is first_address + index × length. In V2 that is 0x1000 + 3 × 64 =
            // 0x10C0, returned as bytes that BitConverter reads back as an int.
            Assert.Equal(0x1000 + 3 * 64, BitConverter.ToInt32(parse.getRecAddress(layout.first_address, 3, layout.length), 0));
        }
    }
}
