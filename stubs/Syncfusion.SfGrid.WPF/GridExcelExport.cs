// Stand-in for the Syncfusion grid-to-Excel converter (not served here): writes the grid's visible columns and records into a real workbook.
using Syncfusion.Data;
using Syncfusion.XlsIO;

namespace Syncfusion.UI.Xaml.Grid.Converter
{
    public enum ExportMode { Text, Value }
    public enum ExportPageOptions { Default, AllPages, ExportToSingleSheet }

    public class ExcelExportingOptions
    {
        public bool ExportAllPages { get; set; }
        public ExportMode ExportMode { get; set; } = ExportMode.Text;
        public ExportPageOptions ExportPageOptions { get; set; }
    }

    public static class GridExcelExportExtensions
    {
        public static ExcelEngine ExportToExcel(this SfDataGrid grid, ICollectionViewAdv view, ExcelExportingOptions options)
        {
            options ??= new ExcelExportingOptions();
            var engine = new ExcelEngine();
            var sheet = engine.Excel.Workbooks.Create(1).Worksheets[0];
            var columns = grid.Columns.Where(c => !c.IsHidden).ToList();
            for (int c = 0; c < columns.Count; c++)
                sheet.Range[1, c + 1].Text = columns[c].HeaderText;
            int row = 2;
            foreach (var record in (view ?? grid.View).Records)
            {
                for (int c = 0; c < columns.Count; c++)
                {
                    var value = GetValue(record.Data, columns[c].MappingName);
                    if (value == null) continue;
                    var cell = sheet.Range[row, c + 1];
                    // ExportMode.Value keeps numbers and dates as such; otherwise the cell gets the text.
                    if (options.ExportMode == ExportMode.Value && value is DateTime)
                    {
                        cell.Value2 = value;
                        cell.NumberFormat = "yyyy/mm/dd";
                    }
                    else if (options.ExportMode == ExportMode.Value && (value is decimal || (value.GetType().IsPrimitive && value is not bool and not char)))
                        cell.Value2 = value;
                    else
                        cell.Text = value.ToString();
                }
                row++;
            }
            return engine;
        }

        // MappingName may be a dotted path such as "SellFactor.Extra".
        private static object GetValue(object item, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (var part in path.Split('.'))
            {
                if (item == null) return null;
                item = item.GetType().GetProperty(part)?.GetValue(item);
            }
            return item;
        }
    }
}
