using System;
using System.Drawing;
using Spire.Xls;

namespace PelviRen.MSExcel
{
    /// <summary>
    /// A record list written into a copy of an Excel template.
    /// </summary>
    public class Excel : IDisposable
    {
        private Workbook workbook;
        private Worksheet worksheet;

        /// <param name="sheet">The template's sheet to fill, from 1.</param>
        public Excel(string templatePath, int sheet)
        {
            workbook = new Workbook();
            workbook.LoadFromFile(templatePath, ExcelVersion.Version2010);
            worksheet = workbook.Worksheets[sheet - 1];
        }

        /// <summary>
        /// Writes one row per record below the template's header, in red where red is set, and
        /// saves the workbook at path; the template itself is not changed.
        /// </summary>
        public void SaveRecordListFast(string path, string[,] values, bool[,] red)
        {
            int firstRow = worksheet.LastRow + 1;
            for (int i = 0; i < values.GetLength(0); i++)
            {
                for (int j = 0; j < values.GetLength(1); j++)
                {
                    CellRange cell = worksheet.Range[firstRow + i, j + 1];
                    cell.Text = values[i, j];
                    if (red[i, j])
                    {
                        cell.Style.Font.Color = Color.Red;
                    }
                }
            }
            workbook.SaveToFile(path, ExcelVersion.Version2010);
        }

        public void Dispose()
        {
            workbook.Dispose();
        }
    }
}
