// Stand-in for the Syncfusion XlsIO spreadsheet library (not served here): workbooks, sheets and ranges written for real through EPPlus.
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Syncfusion.XlsIO
{
    public enum ExcelVAlign { VAlignTop, VAlignCenter, VAlignBottom }
    public enum ExcelHAlign { HAlignGeneral, HAlignLeft, HAlignCenter, HAlignRight }

    public class ExcelEngine
    {
        public IApplication Excel { get; } = new Application();
    }

    public interface IApplication { IWorkbooks Workbooks { get; } }
    public interface IWorkbooks { IWorkbook this[int index] { get; } IWorkbook Create(int sheets); }

    public interface IWorkbook
    {
        IWorksheet ActiveSheet { get; }
        IWorksheets Worksheets { get; }
        void SaveAs(string fileName);
    }

    public interface IWorksheets { IWorksheet this[int index] { get; } }

    public interface IWorksheet
    {
        IRange Range { get; }
        IRange[] Rows { get; }
    }

    public interface IRange
    {
        IRange this[string address] { get; }
        IRange this[int row, int column] { get; }
        IRange this[int row, int column, int lastRow, int lastColumn] { get; }
        string Value { get; set; }
        object Value2 { get; set; }
        double Number { get; set; }
        string Text { get; set; }
        string NumberFormat { get; set; }
        double RowHeight { get; set; }
        ExcelVAlign VerticalAlignment { get; set; }
        ExcelHAlign HorizontalAlignment { get; set; }
        bool WrapText { get; set; }
        void AutofitColumns();
    }

    internal class Application : IApplication { public IWorkbooks Workbooks { get; } = new Workbooks(); }

    internal class Workbooks : IWorkbooks
    {
        private readonly List<Workbook> Items = new();
        public IWorkbook this[int index] => Items[index];
        public IWorkbook Create(int sheets)
        {
            var book = new Workbook(sheets);
            Items.Add(book);
            return book;
        }
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        private readonly ExcelPackage package = new();
        private readonly List<Worksheet> sheets = new();

        public Workbook(int count)
        {
            for (int i = 1; i <= Math.Max(1, count); i++)
                sheets.Add(new Worksheet(package.Workbook.Worksheets.Add("Sheet" + i)));
        }

        public IWorksheet ActiveSheet => sheets[0];
        public IWorksheets Worksheets => this;
        public IWorksheet this[int index] => sheets[index];
        public void SaveAs(string fileName) => package.SaveAs(new FileInfo(fileName));
    }

    internal class Worksheet : IWorksheet
    {
        internal readonly ExcelWorksheet Sheet;
        public Worksheet(ExcelWorksheet sheet) { Sheet = sheet; }

        public IRange Range
        {
            get
            {
                var d = Sheet.Dimension;
                return d == null ? new Range(this, 1, 1, 1, 1) : new Range(this, d.Start.Row, d.Start.Column, d.End.Row, d.End.Column);
            }
        }

        public IRange[] Rows
        {
            get
            {
                var d = Sheet.Dimension;
                if (d == null) return Array.Empty<IRange>();
                return Enumerable.Range(d.Start.Row, d.Rows).Select(r => (IRange)new Range(this, r, d.Start.Column, r, d.End.Column)).ToArray();
            }
        }
    }

    internal class Range : IRange
    {
        private readonly Worksheet owner;
        private readonly int row, col, lastRow, lastCol;

        public Range(Worksheet owner, int row, int col, int lastRow, int lastCol)
        {
            this.owner = owner; this.row = row; this.col = col; this.lastRow = lastRow; this.lastCol = lastCol;
        }

        private ExcelRange Cells => owner.Sheet.Cells[row, col, lastRow, lastCol];

        public IRange this[string address]
        {
            get
            {
                var a = new ExcelAddress(address);
                return new Range(owner, a.Start.Row, a.Start.Column, a.End.Row, a.End.Column);
            }
        }

        public IRange this[int row, int column] => new Range(owner, row, column, row, column);
        public IRange this[int row, int column, int lastRow, int lastColumn] => new Range(owner, row, column, lastRow, lastColumn);

        public string Value
        {
            get => Convert.ToString(owner.Sheet.Cells[row, col].Value) ?? string.Empty;
            set => Cells.Value = value;
        }

        public object Value2 { get => owner.Sheet.Cells[row, col].Value; set => Cells.Value = value; }

        public double Number
        {
            get => Convert.ToDouble(owner.Sheet.Cells[row, col].Value ?? 0d);
            set => Cells.Value = value;
        }

        public string Text { get => owner.Sheet.Cells[row, col].Text; set => Cells.Value = value; }
        public string NumberFormat { get => Cells.Style.Numberformat.Format; set => Cells.Style.Numberformat.Format = value; }

        public double RowHeight
        {
            get => owner.Sheet.Row(row).Height;
            set { for (int r = row; r <= lastRow; r++) owner.Sheet.Row(r).Height = value; }
        }

        public ExcelVAlign VerticalAlignment
        {
            get => Cells.Style.VerticalAlignment switch
            {
                ExcelVerticalAlignment.Top => ExcelVAlign.VAlignTop,
                ExcelVerticalAlignment.Center => ExcelVAlign.VAlignCenter,
                _ => ExcelVAlign.VAlignBottom
            };
            set => Cells.Style.VerticalAlignment = value switch
            {
                ExcelVAlign.VAlignTop => ExcelVerticalAlignment.Top,
                ExcelVAlign.VAlignCenter => ExcelVerticalAlignment.Center,
                _ => ExcelVerticalAlignment.Bottom
            };
        }

        public ExcelHAlign HorizontalAlignment
        {
            get => Cells.Style.HorizontalAlignment switch
            {
                ExcelHorizontalAlignment.Left => ExcelHAlign.HAlignLeft,
                ExcelHorizontalAlignment.Center => ExcelHAlign.HAlignCenter,
                ExcelHorizontalAlignment.Right => ExcelHAlign.HAlignRight,
                _ => ExcelHAlign.HAlignGeneral
            };
            set => Cells.Style.HorizontalAlignment = value switch
            {
                ExcelHAlign.HAlignLeft => ExcelHorizontalAlignment.Left,
                ExcelHAlign.HAlignCenter => ExcelHorizontalAlignment.Center,
                ExcelHAlign.HAlignRight => ExcelHorizontalAlignment.Right,
                _ => ExcelHorizontalAlignment.General
            };
        }

        public bool WrapText { get => Cells.Style.WrapText; set => Cells.Style.WrapText = value; }

        // EPPlus measures text with System.Drawing; where no font backend exists the widths stay as they are.
        public void AutofitColumns()
        {
            try { Cells.AutoFitColumns(); } catch (Exception e) when (e is TypeInitializationException or DllNotFoundException or PlatformNotSupportedException) { }
        }
    }
}

namespace Syncfusion.XlsIO.Implementation.PivotAnalysis
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class PivotAnalysisNamespaceMarker { }
}

namespace Syncfusion.XlsIO.XmlSerialization
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class XmlSerializationNamespaceMarker { }
}
