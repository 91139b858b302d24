/*
 * Maps a fixed-layout binary PAT record onto a JSON description of structures made of bit-length
 * sections. It then turns the decoded sections into CSV text, an Excel row set and a Measurement
 * for storage. JsonRecord works on the PatRecord assigned to pat_record, which must be set before
 * any method runs. Set_positions gives each section a running bit offset, Set_Values decodes the
 * used sections from those offsets, and the Check_ and Set_Color methods then rewrite values and
 * highlight flags in place. The csv_order, excel_order and json_order lists choose which section
 * labels each export emits and in what order.
 */
using PelviRen.RecordTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace PelviRen.Json
{
    /// <summary>
    /// Set_positions must run before Set_Values, because Set_Values reads the offsets it writes.
    /// Set_Color must run before Check_PassFail, because Set_Color looks for the text FAIL, which
    /// Check_PassFail rewrites to No.
    /// </summary>
    class JsonRecord
    {
        /// <summary>
        /// Shared by every method, which reads record.structures or an order list from it without a
        /// null check.
        /// </summary>
        public PatRecord pat_record { get; set; }
        /// <summary>
        /// Read once when the object is built; getCsvString puts it after every value, so the CSV
        /// delimiter follows the machine's regional settings (a comma in en-US, a semicolon in many
        /// European cultures).
        /// </summary>
        string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        public JsonRecord()
        {
        }

        /// <summary>
        /// Check if the settings for record are valid. For example record must be composed of...
        /// 8-bit blocks aka bytes.
        /// </summary>
        /// <returns>True if json is in corect format.</returns>
        public bool Check_Json()
        {
            // Sums the bit lengths of every section in all structures and compares the total with
            // record.length, which counts bytes. Example: a length of 4 needs 32 bits, so sections
            // of 8 + 16 + 8 pass and 8 + 16 + 6 returns false.
            int validator = 0;
            foreach (Structure structure in pat_record.record.structures)
            {
                foreach (Section section in structure.section)
                {
                    validator += section.bit_length;
                }
            }

            if (pat_record.record.length * 8 == validator)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check every section in all structures of json if any of the result is FAIL.
        /// If there is write red in every section in the same struct for table in GUI.
        /// </summary>
        public void Set_Color()
        {
            foreach (Structure structure in pat_record.record.structures)
            {
                foreach (Section section in structure.section)
                {
                    // The flag is cleared as the scan reaches each section, so a value that no
                    // longer fails loses its highlight when this is run again.
                    section.red_color = false;
                    // Only the literal text FAIL in a result section triggers highlighting.
                    if (section.type == FactoryRecordType.DataRecType.TEST_RES && section.value == "FAIL")
                    {
                        foreach (Section section1 in structure.section)
                        {
                            // Only measured values, cable values and result sections of the
                            // failing structure are highlighted; sections of other types stay
                            // unmarked.
                            if (section1.type == FactoryRecordType.DataRecType.MEAS_VAL_11 ||
                                section1.type == FactoryRecordType.DataRecType.MEAS_VAL_13 ||
                                section1.type == FactoryRecordType.DataRecType.TEST_RES ||
                                section1.type == FactoryRecordType.DataRecType.CABLE_VAL)
                            {
                                section1.red_color = true;
                            }
                        }
                        // Only the first failing result in a structure is acted on, and the rest
                        // of that structure is not scanned.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Blanks every non-VALID section of a structure whose VALID section holds the text False,
        /// so an invalid test exports empty values; the VALID sections themselves keep False.
        /// Unlike Check_ValidateOn, this reacts to any VALID section, not just the one named by
        /// validate_on.
        /// </summary>
        public void Check_Valid()
        {
            foreach (Structure structure in pat_record.record.structures)
            {
                foreach (Section section in structure.section)
                {
                    if (section.type == FactoryRecordType.DataRecType.VALID && section.value == "False")
                    {
                        foreach (Section section1 in structure.section)
                        {
                            if (section1.type != FactoryRecordType.DataRecType.VALID)
                            {
                                section1.value = "";
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Turns result text into Yes or No: PASS becomes Yes and any other non-empty value, FAIL
        /// included, becomes No. Running it a second time would turn Yes into No, so it should run
        /// once per decoded record.
        /// </summary>
        public void Check_PassFail()
        {
            foreach (Structure structure in pat_record.record.structures)
            {
                foreach (Section section in structure.section)
                {
                    if (section.type == FactoryRecordType.DataRecType.TEST_RES)
                    {
                        if (section.value == "")
                        {
                            // An empty result, such as one blanked by Check_Valid, ends the scan
                            // of that structure and leaves its later sections unchanged.
                            break;
                        }
                        else if (section.value == "PASS")
                        {
                            section.value = "Yes";
                        }
                        else
                        {
                            section.value = "No";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blanks the non-VALID sections of a structure only when the VALID section whose label
        /// equals the structure's validate_on holds False. Structures with an empty validate_on,
        /// such as the header, are skipped.
        /// </summary>
        public void Check_ValidateOn()
        {
            foreach (Structure structure in pat_record.record.structures)
            {
                if (structure.validate_on != "")
                {
                    foreach (Section section in structure.section)
                    {
                        if (section.label == structure.validate_on && section.type == FactoryRecordType.DataRecType.VALID && section.value == "False")
                        {
                            foreach (Section section1 in structure.section)
                            {
                                if (section1.type != FactoryRecordType.DataRecType.VALID)
                                {
                                    section1.value = "";
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes in to json .position between bits to know just from json if there are any mistakes
        /// from the point of bits and other coding partitions.
        /// After that are writes can be interpreted.
        /// </summary>
        /// <returns>True if everything is in correct format.</returns>
        public bool Set_positions()
        {
            // Offsets keep adding up across structure boundaries, so position_in_structure counts
            // bits from the start of the whole record, not from the start of its structure.
            // Example: sections of 8, 16 and 8 bits get 0, 8 and 24, and the next structure's
            // first section starts at 32.
            int temp = 0;

            // Any exception during the walk, such as one from a null list, becomes a false result
            // instead of propagating.
            try
            {
                foreach (Structure struct_t in pat_record.record.structures)
                {
                    foreach (Section log in struct_t.section)
                    {
                        log.position_in_structure = temp;
                        temp += log.bit_length;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Using method Interpret for every byte sequence in structure.
        /// Interpret assume that minimum and maximum value are MILLI values.
        /// </summary>
        /// <param name="rawBytes">Sequence f bytes from PAT.</param>
        public void Set_Values(byte[] rawBytes)
        {
            // BitArray numbers bits from the least significant bit of rawBytes[0], so index 8 is
            // the lowest bit of the second byte; position_in_structure indexes this array.
            BitArray bits = new BitArray(rawBytes);

            foreach (Structure struct_t in pat_record.record.structures)
            {
                foreach (Section log in struct_t.section)
                {
                    // Sections marked not used are not decoded and keep whatever value they
                    // already held.
                    if (log.used)
                    {
                        log.value = FactoryRecordType.Interpret(log.type, bits, log.position_in_structure, log.min, log.max);
                    }
                }
            }
        }

        /// <summary>
        /// Get all values as string separated with comma (,) from json.
        /// </summary>
        /// <returns>String with all values separated with comma(,).</returns>
        public string getCsvString()
        {
            // For each csv_order label, the first section with that label contributes its value
            // followed by the separator, so the text ends with a trailing separator. A label with
            // no matching section adds nothing, not even an empty field. Example with separator
            // ',' and values 12 and Yes: "12,Yes,".
            string temp = "";
            bool found = false;
            foreach (CsvOrder csv in pat_record.csv_order)
            {
                foreach (Structure structure in pat_record.record.structures)
                {
                    foreach (Section section in structure.section)
                    {
                        if (csv.label == section.label)
                        {
                            temp += section.value + separator;
                            // found carries the match out of the section loop so the structure
                            // loop stops too, and each label writes at most one value.
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        found = false;
                        break;
                    }
                }
            }
            return temp;
        }

        /// <summary>
        /// Get all data in measurements strucutre to be saved in to database as json.
        /// </summary>
        /// <returns>Measurement struct.</returns>
        public Measurement getJsonMeasurement()
        {
            Measurement measurement = new Measurement();
            bool found = false;

            // Each json_order label is served by the first structure that matches it, and then the
            // structure scan stops; a label that matches nothing adds no step.
            foreach (JsonOrder json in pat_record.json_order)
            {
                foreach (Structure structure in pat_record.record.structures)
                {
                    string structLabel = structure.validate_on;
                    // The header is the structure with an empty validate_on; its REC_NUM,
                    // DUT_TYPE, TEST_RES and DATE sections fill the measurement's top-level
                    // fields.
                    if ((structure.validate_on == "") && (json.label == "HEADER"))
                    {
                        found = true;
                        // Struct for header information.
                        foreach (Section section in structure.section)
                        {
                            switch (section.type)
                            {
                                case FactoryRecordType.DataRecType.REC_NUM:
                                    measurement.record_num = section.value;
                                    break;
                                case FactoryRecordType.DataRecType.DUT_TYPE:
                                    measurement.device_class = section.value;
                                    break;
                                case FactoryRecordType.DataRecType.TEST_RES:
                                    measurement.overall_result = section.value;
                                    break;
                                case FactoryRecordType.DataRecType.DATE:
                                    measurement.date = section.value;
                                    break;
                            }
                        }
                    }
                    else if (structLabel.Replace(" Test Valid", "") == json.label)
                    {
                        found = true;
                        // Structure for test step for every measurement.
                        TestStep t = new TestStep();
                        // The markers [1] and [2] are stripped, so numbered variants of the same
                        // test report one step name.
                        t.name = json.label.Replace("[1]", "").Replace("[2]", "");
                        foreach (Section section in structure.section)
                        {
                            // Five measurement types all write t.value, so if a structure holds
                            // more than one of them, the last in section order wins.
                            switch (section.type)
                            {
                                case FactoryRecordType.DataRecType.MEAS_VAL_11:
                                case FactoryRecordType.DataRecType.MEAS_VAL_13:
                                case FactoryRecordType.DataRecType.RCD_MEAS_VAL:
                                case FactoryRecordType.DataRecType.CABLE_VAL:
                                case FactoryRecordType.DataRecType.MEAS_VAL:
                                    t.value = section.value;
                                    break;
                                case FactoryRecordType.DataRecType.GUI:
                                    t.unit = section.value;
                                    break;
                                case FactoryRecordType.DataRecType.TEST_RES:
                                    t.result = section.value;
                                    break;
                                case FactoryRecordType.DataRecType.RISO_VOL:
                                case FactoryRecordType.DataRecType.RCD_TEST:
                                    t.param = section.value;
                                    break;
                            }
                        }
                        // result stays NOT_USED when the structure has no TEST_RES section. It is
                        // empty only when that section was blanked, for example by Check_Valid or
                        // Check_ValidateOn, and only that case drops the step.
                        if (t.result != "")
                        {
                            measurement.test_steps.Add(t);
                        }
                    }
                    else if (json.label == "VISUAL" || json.label == "FUNCTIONAL")
                    {
                        found = true;
                        TestStep t = new TestStep();
                        t.name = json.label;
                        measurement.test_steps.Add(t);
                    }
                    if (found)
                    {
                        found = false;
                        break;
                    }
                }
            }
            return measurement;
        }

        /// <summary>
        /// Get structure of label and its value. Saved in .json file.
        /// This structure will be used to create data for excel file.
        /// </summary>
        /// <returns>RecordForExcel structure with values.</returns>
        public RecordForExcel getExcelString()
        {
            RecordForExcel excel = new RecordForExcel();
            // One slot per excel_order entry, in that order; because ExcelSection is a struct,
            // each slot starts with a null label and value and red_color false.
            excel.section = new ExcelSection[pat_record.excel_order.Count];
            bool found = false;
            int count = 0;

            foreach (ExcelOrder json in pat_record.excel_order)
            {
                foreach (Structure structure in pat_record.record.structures)
                {
                    foreach (Section section in structure.section)
                    {
                        if (json.label == section.label)
                        {
                            // Writing through the array element changes the stored struct itself,
                            // which is why these assignments persist.
                            excel.section[count].label = section.label;
                            excel.section[count].value = section.value;
                            excel.section[count].red_color = section.red_color;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        found = false;
                        break;
                    }
                }
                // count advances even when nothing matched, so slot i stays aligned with
                // excel_order entry i and unmatched slots keep their defaults.
                count++;

            }
            return excel;
        }
    }

    /// <summary>
    /// Class for section.
    /// </summary>
    public class Section
    {
        public string label { get; set; }
        /// <summary>
        /// Width in bits; the total over all sections must equal record.length times 8 for
        /// Check_Json to pass.
        /// </summary>
        public int bit_length { get; set; }
        /// <summary>
        /// Selects how Interpret decodes the bits, and which role the section plays in Set_Color,
        /// the Check_ methods and getJsonMeasurement.
        /// </summary>
        public FactoryRecordType.DataRecType type { get; set; }
        public string min { get; set; }
        public string max { get; set; }
        public bool used { get; set; }
        /// <summary>
        /// Bit offset from the start of the whole record, written by Set_positions.
        /// </summary>
        public int position_in_structure { get; set; }
        /// <summary>
        /// Decoded text; Check_Valid, Check_ValidateOn and Check_PassFail may later blank or
        /// rewrite it.
        /// </summary>
        public string value { get; set; }
        /// <summary>
        /// Written by Set_Color and copied into ExcelSection by getExcelString.
        /// </summary>
        public bool red_color { get; set; }
    }

    /// <summary>
    /// Class for record.
    /// </summary>
    public class Record
    {
        /// <summary>
        /// Record size in bytes, compared with the section bit total by Check_Json.
        /// </summary>
        public int length { get; set; }
        public string first_address { get; set; }
        public string total_rec_num_address { get; set; }
        /// <summary>
        /// List order fixes the bit positions and decides which structure wins in the first-match
        /// exports.
        /// </summary>
        public List<Structure> structures { get; set; }
    }

    /// <summary>
    /// Class for structure.
    /// </summary>
    public class Structure
    {
        /// <summary>
        /// Section order sets the bit offsets and, where several sections share a type, which value
        /// getJsonMeasurement keeps.
        /// </summary>
        public List<Section> section { get; set; }
        /// <summary>
        /// Possible valies for test structures, DataRecType must be 'VALID': 
        ///  - TEST_RES (for PASS/FAIL and 1/0)
        ///  - SPEC_TEST
        ///  - PROT
        ///  - DCST
        ///  - INS
        /// </summary>
        public string validate_on { get; set; }
    }

    /// <summary>
    /// Main class for pat.
    /// </summary>
    public class PatRecord
    {
        public string file_name { get; set; }
        public string file_version { get; set; }
        public Record record { get; set; }
        /// <summary>
        /// Labels in the order getCsvString writes their values.
        /// </summary>
        public List<CsvOrder> csv_order { get; set; }
        /// <summary>
        /// Labels in the order getExcelString fills its slots; the count also sets the array size.
        /// </summary>
        public List<ExcelOrder> excel_order { get; set; }
        /// <summary>
        /// Labels in the order getJsonMeasurement builds steps, with HEADER, VISUAL and FUNCTIONAL
        /// handled specially.
        /// </summary>
        public List<JsonOrder> json_order { get; set; }
    }

    /// <summary>
    /// Class for csv order.
    /// </summary>
    public class CsvOrder
    {
        public string label { get; set; }
    }

    /// <summary>
    /// Class for excel order.
    /// </summary>
    public class ExcelOrder
    {
        public string label { get; set; }
    }

    /// <summary>
    /// Class for json order.
    /// </summary>
    public class JsonOrder
    {
        public string label { get; set; }
    }

    /// <summary>
    /// Structure to be used in case to write Excel files from json file.
    /// </summary>
    public struct RecordForExcel
    {
        public ExcelSection[] section { get; set; }
    }

    /// <summary>
    /// Structure for section
    /// </summary>
    public struct ExcelSection
    {
        public string label { get; set; }
        public string value { get; set; }
        public bool red_color { get; set; }
    }

    /// <summary>
    /// Calibration json reader class.
    /// </summary>
    public class JsonCalibration
    {
        public Calibration pat_calibration { get; set; }
    }
    public class Calibration
    {
        public string file_name { get; set; }
        public string file_version { get; set; }
        public ObservableCollection<Gui> gui { get; set; }
    }
    public class GroupPat
    {
        public bool visible { get; set; }
        public bool in_report { get; set; }
        public string text { get; set; }
        public ObservableCollection<Rows> rows { get; set; }
    }
    public class Gui
    {
        public GroupPat group { get; set; }
    }
}
