/*
 * Writes one insulation-resistance test record to a new workbook as a two-row table. The first row
 * holds field names, with units in brackets, and the second the matching values, both starting at
 * startColumn and startRow. CreateOneRecord steps through the cells with the shared column and row
 * fields via nextChar and nextRow, then borders the filled range and saves the workbook to path.
 * Header entries 0, 1, 2 and 6–8, test_result parametars[0–1] and results[0–1] are read, so those
 * lists need enough entries or indexing throws.
 */
using System;
using PelviRen.Models;
using Spire.Xls;

namespace PelviRen.Documents
{
    class ExcelType_Riso
    {
        /// <summary>
        /// The column letter is kept as a char and advanced with ++, so only single-letter columns
        /// are reached. CreateOneRecord sets both fields again on every call.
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
        /// The table is 10 columns wide: with startColumn 'A' and startRow 1 it fills A1:J2.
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
            // Two parameter columns come before the two result columns here, and the value row
            // repeats that order.
            worksheet.Range[column + s].Text = record.test_result.parametars[1].name + (" [" + record.test_result.parametars[1].unit) + "]";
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
            // The test mode cell joins the values of header entries 7 and 8 with " - ". The next
            // cell takes only the evaluation of entry 8.
            worksheet.Range[column + s].Text = record.header.results[7].value + " - " + record.header.results[8].value;
            nextChar();
            worksheet.Range[column + s].Text = record.header.results[8].evaluation;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.parametars[0].value;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.parametars[1].value;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.results[0].value;
            nextChar();
            worksheet.Range[column + s].Text = record.test_result.results[1].value;

            //set borders
            worksheet.Range[startColumn.ToString() + startRow.ToString() + ":" + column.ToString() + row.ToString()].BorderInside(LineStyleType.Thin);
            worksheet.Range[startColumn.ToString() + startRow.ToString() + ":" + column.ToString() + row.ToString()].BorderAround(LineStyleType.Thick);
            
            // The format is fixed at 2016. An exception from saving is passed on to the caller.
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
