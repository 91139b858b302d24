/*
 * Writes one LANTELIN record in the voltage layout to a new workbook of its own and saves it to
 * the given path in a single call. The record becomes a header row of names with a value row
 * beneath it, starting at the caller's cell, framed by thin inner borders and a thick outline. The
 * row and column fields serve only as a cursor and are reset at the start of each call.
 */
using PelviRen;
using PelviRen.Documents;
using PelviRen.Models;
using Spire.Xls;
using System;

namespace PelviRen.Documents
{
    class ExcelType_Voltage
    {
        int row;
        /// <summary>
        /// Cursor state moved by nextChar and nextRow; CreateOneRecord sets both before any use.
        /// </summary>
        char column = '0';

        public void nextChar()
        {
            this.column = (char)(this.column + 1);
        }

        public void nextRow()
        {
            this.row++;
        }

        /// <summary>
        /// The record must hold at least five test results and header entries up to index 8; the
        /// layout takes results 0 to 4 and ignores any beyond them. For start 'A' and row 1, the
        /// names fill A1 to K1 and the values fill A2 to K2.
        /// </summary>
        public void CreateOneRecord(LANTELIN_RecordForExcel record, string path, char startColumn, int startRow)
        {
            Workbook workbook = new Workbook();
            Worksheet sheet = workbook.Worksheets[0];

            row = startRow;
            string theRow = startRow.ToString();
            column = startColumn;

            #region Header
            // results[0].name = Date
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[0].name;
            nextChar();
            // results[1].name = Time
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[1].name;
            nextChar();
            // results[2].name = Device ID
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[2].name;
            nextChar();
            // results[6].name = Serial number/PE
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[6].name;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = "Test mode";
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = "Test result";
            nextChar();
            #endregion

            #region RowsNames
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[0].name + " [" + record.test_result.results[0].unit + "]";
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[1].name + " [" + record.test_result.results[1].unit + "]";
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[2].name + " [" + record.test_result.results[2].unit + "]";
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[3].name + " [" + record.test_result.results[3].unit + "]";
            nextChar();
            // The last name is written without advancing, so the value row can be written over the
            // same span of columns.
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[4].name + " [" + record.test_result.results[4].unit + "]";
            #endregion

            #region RowValues
            this.column = startColumn;
            // Values go one row below the names, in matching columns.
            nextRow();
            theRow = row.ToString();
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[0].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[1].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[2].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[6].value;
            nextChar();
            // Uses the values of results[7] and [8], and shows results[8].evaluation as the
            // result.
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[7].value + " - " + record.header.results[8].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.header.results[8].evaluation;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[0].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[1].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[2].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[3].value;
            nextChar();
            sheet.Range[this.column.ToString() + theRow].Text = record.test_result.results[4].value;
            #endregion

            // After the final value the cursor rests on the last column and the value row, so this
            // range covers the whole block, for example A1:K2.
            sheet.Range[startColumn.ToString() + startRow + ":" + this.column.ToString() + this.row].BorderInside(LineStyleType.Thin);
            sheet.Range[startColumn.ToString() + startRow + ":" + this.column.ToString() + this.row].BorderAround(LineStyleType.Thick);

            // Save errors are passed on, so a failed write reaches the caller.
            try
            {
                workbook.SaveToFile(path, ExcelVersion.Version2013);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
