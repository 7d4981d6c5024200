using System.Windows;
using Microsoft.Win32;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Saves a report grid to an .xlsx file the user picks, numbers kept as numbers.
    /// </summary>
    internal static class GridExport
    {
        public static void Save(SfDataGrid grid)
        {
            var dialog = new SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" };
            if (dialog.ShowDialog() != true)
                return;
            var options = new ExcelExportingOptions { ExportAllPages = true, ExportMode = ExportMode.Value };
            grid.ExportToExcel(grid.View, options).Excel.Workbooks[0].SaveAs(dialog.FileName);
            MessageBox.Show("عملیات با موفقیت انجام شد", "پیغام", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
