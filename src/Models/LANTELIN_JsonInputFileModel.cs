/*
 * Describes a JSON file that pairs device address settings with a TestRecord template, and
 * flattens a filled record into text or key/value form. A TestRecord holds header rows and groups,
 * and each Group carries result, parameter and eval rows of the shared Row type. ToString and
 * ToDictionary walk the same path: header rows first, then only groups marked measured, taking
 * parameters (when present), results and eval rows in that order. Both read record, its header and
 * groups, and each measured group's results and eval without null checks, so these must be set
 * before either is called.
 */
using System.Collections.Generic;
using static PelviRen.RecordTypes.FactoryRecordType;
using static PelviRen.RecordTypes.LANTELIN_Type_Res_Eval;

namespace PelviRen.Models
{
    public class LANTELIN_JsonInputFileModel
    {
        public string file_name { get; set; }
        public string file_version { get; set; }
        public int length { get; set; }
        public string first_address { get; set; }
        public string total_rec_num_address { get; set; }
        public string model_address { get; set; }
        public string fw_version_address { get; set; }
        public string special_fw_version_address { get; set; }
        public string language_address {  get; set; }
        public string serial_address { get; set; }
        public string calibration_day_address {  get; set; }
        public string calibration_month_address { get; set; }
        public string calibration_year_address { get; set; }
        public TestRecord record { get; set; }

        /// <summary>
        /// Each row becomes "name:value;  ", with label instead of name for eval rows, so a header
        /// row named N with value 5 yields "N:5;  ". Each concatenation in the loops builds a new
        /// string.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            foreach (var item in record.header)
            {
                result += item.name + ":" + item.value + ";  ";
            }
            foreach (var group in record.groups)
            {
                if (group.measured)
                {
                    // parametars may be null for a group and is then skipped, while results and
                    // eval are read without this check.
                    if (group.parametars != null)
                        foreach (var item in group.parametars)
                        {
                            result += item.name + ":" + item.value + ";  ";
                        }
                    foreach (var item in group.results)
                    {
                        result += item.name + ":" + item.value + ";  ";
                    }
                    foreach (var item in group.eval)
                    {
                        result += item.label + ":" + item.value + ";  ";
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Keys differ by section: header rows use name alone, parameter and result rows use "name
        /// - label", and eval rows use "label: ". For example, a result row with name "U" and label
        /// "Voltage" gets the key "U - Voltage". Dictionary.Add throws ArgumentException on a
        /// repeated key, so two rows that produce the same key end the whole conversion.
        /// </summary>
        public Dictionary<string, string> ToDictionary()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (var item in record.header)
            {
                dictionary.Add(item.name, item.value);
            }
            foreach (var group in record.groups)
            {
                if (group.measured)
                {
                    if (group.parametars != null)
                        foreach (var item in group.parametars)
                        {
                            dictionary.Add(item.name + " - " + item.label, item.value);
                        }
                    foreach (var item in group.results)
                    {
                        dictionary.Add(item.name + " - " + item.label, item.value);
                    }
                    foreach (var item in group.eval)
                    {
                        dictionary.Add(item.label + ": ", item.value);
                    }
                }
            }
            return dictionary;
        }
    }

    public class TestRecord
    {
        public List<Row> header { get; set; }
        public List<Group> groups { get; set; }
    }
    public class Row
    {
        public string label { get; set; }
        public string name { get; set; }
        public int number { get; set; }
        public int byte_length { get; set; }
        public int position { get; set; }
        public DataRecType type { get; set; }
        public string min { get; set; }
        public string max { get; set; }
        public string unit { get; set; }
        public string value { get; set; }
        public string evaluation { get; set; }
    }
    public class Group
    {
        public Group() { }
        public string name { get; set; }
        public int function_code { get; set; }
        public int subfunction_code { get; set; }
        public bool measured { get; set; }
        public List<Row> results { get; set; }
        public List<Row> parametars { get; set; }
        public List<Row> eval { get; set; }
    }
}
