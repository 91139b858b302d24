/*
 * Builds an Excel report from LANTELIN records, writing each record as a two-row block: a header
 * row of column names and a row of values below it, both starting at the same column. One workbook
 * and worksheet are shared by all calls, and a cursor made of a column letter and a row number
 * moves across them as cells are filled. The expected order is to construct the object, optionally
 * Open the template, call setColumnRow, call CreateOneRecord once per record, and finally Save.
 * Each block gets thin inner borders, a thick outline and a gray header row, and a page break
 * follows every tenth block.
 */
using PelviRen;
using PelviRen.Documents;
using PelviRen.Models;
using Spire.Xls;
using System;
using System.Drawing;
using System.Linq;

namespace PelviRen.Documents
{
    class ExcelType_LANTELIN : IDocument
    {
        private Workbook workbook;
        private Worksheet sheet;
        /// <summary>
        /// Current write position; the column is one letter moved by char arithmetic, so 'B' + 1
        /// gives 'C'.
        /// </summary>
        private char column;
        private int row;

        /// <summary>
        /// Starting cell set by setColumnRow; each record returns the cursor to firstcolumn after
        /// it is written, so setColumnRow must be called before the first CreateOneRecord.
        /// </summary>
        private char firstcolumn;
        private int firstrow;

        /// <summary>
        /// Count of records written so far, used to place a page break after every tenth block.
        /// </summary>
        private int numberOfRecords;

        /// <summary>
        /// Read once per instance at construction; Open appends it directly to the application's
        /// base directory.
        /// </summary>
        string template_Eng_Path = System.Configuration.ConfigurationManager.AppSettings["Template_Eng_Path"].ToString();

        public ExcelType_LANTELIN()
        {
            workbook = new Workbook();
            sheet = workbook.Worksheets[0];
            column = 'A';
            row = 1;
            numberOfRecords = 0;
        }

        public void setColumnRow(char column, int row)
        {
            this.column = column;
            this.row = row;

            firstcolumn = column;
            firstrow = row;
        }

        public void Save(string path)
        {
            try
            {
                this.workbook.SaveToFile(path, ExcelVersion.Version2013);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Open()
        {
            this.workbook.LoadFromFile(AppDomain.CurrentDomain.BaseDirectory + template_Eng_Path, ExcelVersion.Version2010);
            // The first sheet is fetched again because loading replaces the workbook's contents,
            // and later writes must land on the template's sheet.
            this.sheet = this.workbook.Worksheets[0];
        }

        public void nextChar()
        {
            this.column = (char)(this.column + 1);
        }

        public void prevChar()
        {
            this.column = (char)(this.column - 1);
        }

        public void nextRow()
        {
            this.row++;
        }

       
        /// <summary>
        /// For every record measured by LANTELIN device make information into excel file.
        /// </summary>
        /// <param name="record">Measured values from LANTELIN device PAT.</param>
        public void CreateOneRecord(LANTELIN_RecordForExcel record)
        {
            numberOfRecords++;

            // The row advances before anything is written, so consecutive blocks are separated by
            // one empty row; with setColumnRow('B', 3) the first header row is 4, its value row is
            // 5, and the next record's header row is 7.
            nextRow();
            string theRow = this.row.ToString();

            // Remembers the block's top-left cell, used to return to the start column for the
            // value row and to address the whole block for borders and shading.
            char tempChar = this.column;
            int tempRow = this.row;

            #region Header
            // results[0].name = Date
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[0].name;
            nextChar();
            // results[1].name = Time
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[1].name;
            nextChar();
            // results[2].name = Device ID
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[2].name;
            nextChar();
            // results[6].name = Serial number/PE
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[6].name;
            nextChar(); 
            this.sheet.Range[this.column.ToString() + theRow].Text = "Test mode";
            nextChar();
            this.sheet.Range[this.column.ToString() + theRow].Text = "Test result";
            nextChar();
            #endregion

            #region RowsNames
            // Parameter columns come before result columns in both rows, and the same null checks
            // are repeated below so each name lines up with its value.
            if (record.test_result.parametars != null)
            {
                foreach (LANTELIN_ExcelRow x in record.test_result.parametars)
                {
                    this.sheet.Range[this.column.ToString() + theRow].Text = x.name + " [" + x.unit + "]";
                    nextChar();
                }
            }

            if (record.test_result.results != null)
            {
                foreach (LANTELIN_ExcelRow x in record.test_result.results)
                {
                    this.sheet.Range[this.column.ToString() + theRow].Text = x.name + " [" + x.unit + "]";
                    nextChar();
                }
            }
            this.sheet.SetRowHeight(this.row, 28);
            #endregion

            #region RowValues
            // The cursor goes back to the start column one row down, so values fall under their
            // names.
            this.column = tempChar;
            nextRow();
            theRow = this.row.ToString();
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[0].value;
            nextChar();
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[1].value;
            nextChar();
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[2].value;
            nextChar();
            this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[6].value;
            nextChar();

            // An empty results[8] value shows results[7] alone; otherwise the two are joined with
            // " - ".
            if (record.header.results[8].value == "")
            {
                this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[7].value;
                nextChar();
            }
            else
            {
                this.sheet.Range[this.column.ToString() + theRow].Text = record.header.results[7].value + " - " + record.header.results[8].value;
                nextChar();
            }
            // Device statuses become cell text: VALIDNOK shows FAIL in red, VALIDOK shows PASS in
            // green, and NOTVALID and VALID are copied in black; any other status leaves the cell
            // empty, but the column still advances.
            switch (record.header.results[9].value)
            {
                case "NOTVALID":
                    this.sheet.Range[this.column.ToString() + theRow].Text = "NOTVALID";
                    this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Black;
                    break;
                case "VALIDNOK":
                    this.sheet.Range[this.column.ToString() + theRow].Text = "FAIL";
                    this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Red;
                    break;
                case "VALID":
                    this.sheet.Range[this.column.ToString() + theRow].Text = "VALID";
                    this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Black;
                    break;
                case "VALIDOK":
                    this.sheet.Range[this.column.ToString() + theRow].Text = "PASS";
                    this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Green;
                    break;
            }
            nextChar();

            if (record.test_result.parametars != null)
            {
                foreach (LANTELIN_ExcelRow x in record.test_result.parametars)
                {
                    this.sheet.Range[this.column.ToString() + theRow].Text = x.value;
                    nextChar();
                }
            }

            if (record.test_result.results != null)
            {
                foreach (LANTELIN_ExcelRow x in record.test_result.results)
                {
                    this.sheet.Range[this.column.ToString() + theRow].Text = x.value;
                    // The evaluation only colors the value, and an unlisted evaluation keeps the
                    // default font color.
                    switch (x.evaluation)
                    {
                        case "NOTVALID":
                            this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Black;
                            break;
                        case "VALIDNOK":
                            this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Red;
                            break;
                        case "VALID":
                            this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Black;
                            break;
                        case "VALIDOK":
                            this.sheet.Range[this.column.ToString() + theRow].Style.Font.Color = Color.Green;
                            break;
                    }
                    nextChar();
                }
            }
            #endregion

            // The last loop leaves the cursor one past the final filled column, so stepping back
            // gives the block's right edge; with start B, two parameters and three results,
            // columns B to L are filled and the cursor sits at M.
            this.prevChar();

            this.sheet.Range[tempChar.ToString() + tempRow + ":" + this.column.ToString() + this.row].BorderInside(LineStyleType.Thin);
            this.sheet.Range[tempChar.ToString() + tempRow + ":" + this.column.ToString() + this.row].BorderAround(LineStyleType.Thick);

            this.sheet.Range[tempChar.ToString() + tempRow + ":" + this.column.ToString() + this.row].Style.WrapText = true;
            this.sheet.SetRowHeight(this.row, 28);

            this.sheet.Range[tempChar.ToString() + tempRow + ":" + this.column.ToString() + tempRow].Style.Color = Color.LightGray;

            // The cursor returns to the starting column and moves down, ready for the next block.
            this.column = this.firstcolumn;
            nextRow();

            // After every tenth record, one more row is skipped and a horizontal page break is
            // placed at that cell, so a new page begins at the gap.
            if(numberOfRecords % 10 == 0)
            {
                nextRow();
                sheet.HPageBreaks.Add(sheet.Range[column.ToString() + row.ToString()]);
            }
        }
    }
}
