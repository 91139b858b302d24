// Stand-in for Spire.Xls, which no package registry here serves. It holds only the members that
// PelviRen calls (workbooks, worksheets, cell ranges, styles, borders, row heights, page breaks)
// and hands the work on to ClosedXML. Files are written as .xlsx whatever the version asked for.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using ClosedXML.Excel;

namespace Spire.Xls
{
    public enum ExcelVersion
    {
        Version2010,
        Version2013,
        Version2016
    }

    public enum LineStyleType
    {
        Thin,
        Thick
    }

    /// <summary>
    /// A workbook; a new one holds one empty sheet.
    /// </summary>
    public class Workbook : System.IDisposable
    {
        private XLWorkbook book = new XLWorkbook();

        public Workbook()
        {
            book.AddWorksheet("Sheet1");
        }

        /// <summary>
        /// Sheets by position, from 0.
        /// </summary>
        public IList<Worksheet> Worksheets
        {
            get
            {
                var sheets = new List<Worksheet>();
                foreach (IXLWorksheet sheet in book.Worksheets)
                {
                    sheets.Add(new Worksheet(sheet));
                }
                return sheets;
            }
        }

        /// <summary>
        /// Replaces this workbook by the file's; the file is read at once and not kept open.
        /// </summary>
        public void LoadFromFile(string fileName, ExcelVersion version)
        {
            book = new XLWorkbook(new MemoryStream(File.ReadAllBytes(fileName)));
        }

        /// <summary>
        /// Writes through a stream, since ClosedXML takes only an .xlsx name otherwise.
        /// </summary>
        public void SaveToFile(string fileName, ExcelVersion version)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite))
            {
                book.SaveAs(stream);
            }
        }

        public void Dispose()
        {
            book.Dispose();
        }
    }

    public class Worksheet
    {
        private readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
            Range = new RangeIndexer(sheet);
            HPageBreaks = new HPageBreaks(sheet);
        }

        /// <summary>
        /// Cells by address, such as "B3" or "A1:C2".
        /// </summary>
        public RangeIndexer Range { get; }

        public HPageBreaks HPageBreaks { get; }

        /// <summary>
        /// The last row that holds anything, from 1; 0 for an empty sheet.
        /// </summary>
        public int LastRow
        {
            get
            {
                IXLRow row = sheet.LastRowUsed();
                return row == null ? 0 : row.RowNumber();
            }
        }

        public void SetRowHeight(int row, double height)
        {
            sheet.Row(row).Height = height;
        }
    }

    public class RangeIndexer
    {
        private readonly IXLWorksheet sheet;

        internal RangeIndexer(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public CellRange this[string address]
        {
            get { return new CellRange(sheet.Range(address)); }
        }

        public CellRange this[int row, int column]
        {
            get { return new CellRange(sheet.Range(row, column, row, column)); }
        }
    }

    public class CellRange
    {
        internal readonly IXLRange range;

        internal CellRange(IXLRange range)
        {
            this.range = range;
            Style = new CellStyle(range.Style);
        }

        /// <summary>
        /// Writes the text into every cell of the range.
        /// </summary>
        public string Text
        {
            set { range.Value = value ?? ""; }
        }

        public CellStyle Style { get; }

        public void BorderInside(LineStyleType style)
        {
            range.Style.Border.InsideBorder = Border(style);
        }

        public void BorderAround(LineStyleType style)
        {
            range.Style.Border.OutsideBorder = Border(style);
        }

        private static XLBorderStyleValues Border(LineStyleType style)
        {
            return style == LineStyleType.Thick ? XLBorderStyleValues.Thick : XLBorderStyleValues.Thin;
        }
    }

    public class CellStyle
    {
        private readonly IXLStyle style;

        internal CellStyle(IXLStyle style)
        {
            this.style = style;
            Font = new ExcelFont(style.Font);
        }

        public ExcelFont Font { get; }

        /// <summary>
        /// The fill colour.
        /// </summary>
        public Color Color
        {
            set { style.Fill.BackgroundColor = XLColor.FromColor(value); }
        }

        public bool WrapText
        {
            set { style.Alignment.WrapText = value; }
        }
    }

    public class ExcelFont
    {
        private readonly IXLFont font;

        internal ExcelFont(IXLFont font)
        {
            this.font = font;
        }

        public Color Color
        {
            set { font.FontColor = XLColor.FromColor(value); }
        }
    }

    public class HPageBreaks
    {
        private readonly IXLWorksheet sheet;

        internal HPageBreaks(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>
        /// Starts a new printed page at the range's first row.
        /// </summary>
        public void Add(CellRange range)
        {
            sheet.PageSetup.AddHorizontalPageBreak(range.range.FirstRow().RowNumber() - 1);
        }
    }
}
