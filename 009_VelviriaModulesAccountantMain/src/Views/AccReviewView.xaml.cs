/*
 * Code-behind that gives the grid's column collection to its view model. It then reacts to two
 * signal property names that the view model raises: one swaps the grid's columns, the other
 * exports the grid to an Excel file. The DataContext must already be an AccReviewViewModel once
 * InitializeComponent returns, because the constructor dereferences it immediately.
 */
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Main.ViewModels;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;
using Syncfusion.XlsIO;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class AccReviewView : UserControl
{
    AccReviewViewModel viewModel;

    public AccReviewView()
    {
        InitializeComponent();
        viewModel = DataContext as AccReviewViewModel;
        // AllColumns and ActiveColumns both start out as the same collection instance taken from
        // the grid.
        viewModel.AllColumns = grid.Columns;
        viewModel.ActiveColumns = grid.Columns;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // These property names act as commands rather than real properties. The view model raises
        // them to ask the view to act.
        if (e.PropertyName == "ActiveColumnsChanged")
        {
            grid.Columns = viewModel.ActiveColumns;
        }
        if (e.PropertyName == "ExportGrid")
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.DefaultExt = ".xlsx";
            saveFileDialog.Filter = "Excel documents (.xlsx)|*.xlsx";
            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                string fileName = saveFileDialog.FileName;
                // ExportMode.Value writes the underlying cell values rather than their displayed
                // text. ExportAllPages includes every page, not just the visible one.
                var excelOptions = new ExcelExportingOptions { ExportAllPages = true, ExportMode = ExportMode.Value };
                IWorkbook book = grid.ExportToExcel(grid.View, excelOptions).Excel.Workbooks[0];
                // Adds one row for the header. For example, 40 source records give rows 1 to 41.
                // The count comes from SourceCollection, not from the filtered view.
                var lastRow = grid.View.SourceCollection.AsQueryable().Count() + 1;
                var lastCol = grid.Columns.Count();

                // Columns are autofitted first, then every row is set to height 25, centered both
                // ways, with wrapping turned on.
                book.ActiveSheet.Range[1, 1, lastRow, lastCol].AutofitColumns();
                book.ActiveSheet.Range[1, 1, lastRow, lastCol].RowHeight = 25;
                book.ActiveSheet.Range[1, 1, lastRow, lastCol].VerticalAlignment = ExcelVAlign.VAlignCenter;
                book.ActiveSheet.Range[1, 1, lastRow, lastCol].HorizontalAlignment = ExcelHAlign.HAlignCenter;
                book.ActiveSheet.Range[1, 1, lastRow, lastCol].WrapText = true;

                book.SaveAs(fileName);
                MessageBox.Show("عملیات با موفقیت انجام شد", "پیغام", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }
    }
}
