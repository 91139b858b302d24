/*
 * Shapes one record for spreadsheet export as a header section and a test-result section, each
 * holding result and parameter rows.
 */
using System.Collections.Generic;

namespace PelviRen.Models
{
    public class LANTELIN_RecordForExcel
    {
        public LANTELIN_ExcelSection header;
        public LANTELIN_ExcelSection test_result;
        /// <summary>
        /// Creates both sections up front, so header and test_result are not null after
        /// construction unless a caller reassigns these public fields.
        /// </summary>
        public LANTELIN_RecordForExcel()
        {
            header = new LANTELIN_ExcelSection();
            test_result = new LANTELIN_ExcelSection();
        }
    }

    public class LANTELIN_ExcelSection
    {
        public string name { get; set; }
        public List<LANTELIN_ExcelRow> results { get; set; }
        public List<LANTELIN_ExcelRow> parametars { get; set; }
        /// <summary>
        /// Both lists start empty so callers can add rows without null checks, while name stays
        /// null until set.
        /// </summary>
        public LANTELIN_ExcelSection()
        {
            results = new List<LANTELIN_ExcelRow>();
            parametars = new List<LANTELIN_ExcelRow>();
        }
    }

    public class LANTELIN_ExcelRow
    {
        public LANTELIN_ExcelRow() { }
        public string name { get; set; }
        public string unit {  get; set; }
        public string value {  get; set; }
        public string evaluation { get; set; }
    }
}
