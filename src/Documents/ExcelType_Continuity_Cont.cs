/*
 * Writes one test record to a new workbook as a two-row table. The first row holds field names,
 * with units in brackets, and the second the matching values, both starting at startColumn and
 * startRow. CreateOneRecord walks the cells through the shared column and row fields with nextChar
 * and nextRow, then draws borders around the filled range and saves the workbook to path. Header
 * entries 0, 1, 2 and 6–8, test_result parametars[0] and results[0–1] are read, so those lists
 * need enough entries or indexing throws.
 */
using System;
using PelviRen.Models;
using Spire.Xls;

namespace PelviRen.Documents
{
    class ExcelType_Continuity_Cont
    {
        /// <summary>
        /// The column letter is kept as a char and advanced with ++, so only single-letter columns
        /// are reached. CreateOneRecord resets both fields on each call.
        /// </summary>
        private char column = '0';
        int row = 0;

        public void nextChar()
        {
            column++;
        }
        public void nextRow()
        {
            row++;
        }

        /// <summary>
        /// The table is 9 columns wide: with startColumn 'A' and startRow 1 it fills A1:I2.
        /// </summary>
        public void CreateOneRecord(LANTELIN_RecordForExcel record, string path, char startColumn, int startRow)
        {
            Workbook workbook = new Workbook();
            Worksheet worksheet = workbook.Worksheets[0];
            string s;

            // A char plus a string concatenates into a cell address such as "A1".
            row = startRow; s = row.ToString(); column = startColumn;

            // Write Header
            worksheet.Range[column + s].Text = record.header.results[0].name;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[1].name;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[2].name;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[6].name;
            nextChar();
            worksheet.Range[column + s].Text = "Test mode";
            nextChar();
            worksheet.Range[column + s].Text = "Test result";
            nextChar();

            // Parametars and results
            worksheet.Range[column + s].Text = record.test_result.parametars[0].name + (" [" + record.test_result.parametars[0].unit) + "]";
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.results[0].name + (" [" + record.test_result.results[0].unit) + "]";
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.results[1].name + (" [" + record.test_result.results[1].unit) + "]";

            // Values
            column = startColumn;
            nextRow();
            s = row.ToString();
            worksheet.Range[column + s].Text = record.header.results[0].value;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[1].value;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[2].value;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[6].value;
            nextChar();
            // The test mode cell is built from the values of header entries 7 and 8. The result
            // comes from the evaluation of entry 8.
            worksheet.Range[column + s].Text = record.header.results[7].value + " - " + record.header.results[8].value;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[8].evaluation;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.parametars[0].value;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.results[0].value;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.results[1].value;

            //set borders
            worksheet.Range[startColumn.ToString() + startRow.ToString() + ":" + column.ToString() + row.ToString()].BorderInside(LineStyleType.Thin);
            worksheet.Range[startColumn.ToString() + startRow.ToString() + ":" + column.ToString() + row.ToString()].BorderAround(LineStyleType.Thick);

            // An exception from saving reaches the caller.
            try
            {
                workbook.SaveToFile(path, ExcelVersion.Version2016);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
