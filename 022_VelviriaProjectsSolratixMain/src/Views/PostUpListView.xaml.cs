/*
 * Shows a paged Syncfusion grid of TurnDto rows and acts on property-change notifications from its
 * PostUpListViewModel. The view model sends a property name for each action. One name swaps the
 * grid's columns, and one exports the grid to an .xlsx file with numeric columns rewritten as real
 * numbers. A third returns the pager to its first page. Pages are fetched from the view model's
 * GetTurns as the pager asks for them, and a null result is loaded as an empty page.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Projects.Solratix.Main.ViewModels;
using Velviria.Projects.Solratix.Data.Dtos;
using System.Linq;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.ScrollAxis;
using System;
using Microsoft.Win32;
using Syncfusion.UI.Xaml.Grid.Converter;
using Syncfusion.Data.Extensions;
using Syncfusion.XlsIO;
using System.Windows;
using System.Text;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PostUpListView.xaml
    /// </summary>
    public partial class PostUpListView : UserControl
    {
        private PostUpListViewModel viewModel;
        public PostUpListView()
        {
            InitializeComponent();
            // After InitializeComponent returns, the DataContext must already be a
            // PostUpListViewModel, because the next line uses the cast result without a check.
            viewModel = DataContext as PostUpListViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Both lists begin as the same collection of columns that the XAML defined. The view
            // model later hands back ActiveColumns for the grid to show.
            viewModel.AllColumns = datagrid.Columns;
            viewModel.ActiveColumns = datagrid.Columns;
            datagrid.QueryRowHeight += Datagrid_QueryRowHeight;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(viewModel.ActiveColumnsChanged))
            {
                datagrid.Columns = viewModel.ActiveColumns;
            }
            if (e.PropertyName == nameof(viewModel.ExportGrid))
            {
                var saveFile = new SaveFileDialog();
                saveFile.DefaultExt = ".xlsx";
                saveFile.Filter = "Excel documents (.xlsx)|*.xlsx";

                if (saveFile.ShowDialog() == true)
                {
                    var path = saveFile.FileName;
                    // ExportAllPages together with a single sheet puts every paged row on
                    // worksheet 0. Value mode writes cell values rather than their display text.
                    var excelExportingOptions = new ExcelExportingOptions
                    {
                        ExportAllPages = true,
                        ExportMode = ExportMode.Value,
                        ExportPageOptions = ExportPageOptions.ExportToSingleSheet
                    };

                    var excelEngine = datagrid.ExportToExcel(datagrid.View, excelExportingOptions);
                    var workBook = excelEngine.Excel.Workbooks[0];
                    // Get the rows count for the exporting document
                    var rowsCount = datagrid.View.SourceCollection.AsQueryable().Count() + 1;
                    var columnsCount = datagrid.Columns.Count();

                    var currentWorksheet = workBook.Worksheets[0];
                    // Maps the position of each GridNumericColumn to a worksheet column letter.
                    // For example, a numeric column at index 3 is looked up as GetColumnLetter(4),
                    // which gives "D".
                    var DecimalFormatCells = datagrid.Columns.Where(a => a is GridNumericColumn).ToDictionary(a => datagrid.Columns.IndexOf(a), a => GetColumnLetter(datagrid.Columns.IndexOf(a)+1));
                    foreach (var DecimalFormatCell in DecimalFormatCells)
                    {
                        // Builds references such as "D1" and "D2" for every worksheet row. A cell
                        // whose text does not parse as a double, such as the header, is left
                        // unchanged.
                        for (int index = 1; index <= currentWorksheet.Rows.Length; index++)
                        {
                            var colIndex = index.ToString();
                            var Value = currentWorksheet.Range[DecimalFormatCell.Value + colIndex].Value;
                            if (double.TryParse(Value, out double value))
                            {
                                // Setting Number turns the exported text into a numeric cell, and
                                // the format from determineNumberFormat adds thousands grouping
                                // and decimal places.
                                currentWorksheet.Range[DecimalFormatCell.Value + colIndex].Number = value;
                                currentWorksheet.Range[DecimalFormatCell.Value + colIndex].NumberFormat = determineNumberFormat(value);
                            }
                        }
                    }
                    // rowsCount counts the header row as well, so these ranges cover the header
                    // and every data row across all grid columns.
                    workBook.ActiveSheet.Range[1, 1, rowsCount, columnsCount].AutofitColumns();
                    workBook.ActiveSheet.Range[1, 1, rowsCount, columnsCount].RowHeight = 25;

                    workBook.ActiveSheet.Range[1, 1, rowsCount, columnsCount].VerticalAlignment = ExcelVAlign.VAlignCenter;
                    workBook.ActiveSheet.Range[1, 1, rowsCount, columnsCount].HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    workBook.ActiveSheet.Range[1, 1, rowsCount, columnsCount].WrapText = true;
                    
                    workBook.SaveAs(path);
                    MessageBox.Show("عملیات با موفقیت انجام شد", "پیغام", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                // A value whose string has no dot, such as 1234, gets "#,##0". Otherwise the
                // length of the text from the last dot to the end, dot included, sets how many
                // zeros follow the decimal point.
                string determineNumberFormat(double value)
                {
                    var precision = 0;
                    if (value.ToString().LastIndexOf(".") >= 0)
                    {
                        precision = value.ToString().Substring(value.ToString().LastIndexOf("."))?.Length ?? 0;
                    }
                    var format = new StringBuilder("#,##0");
                    if (precision > 0)
                    {
                        format.Append(".");
                    }
                    format.Append(new string('0', precision));
                    return format.ToString();
                }
            }
            if(e.PropertyName == nameof(viewModel.RefreshFactors))
            {
                pager.MoveToFirstPage();
                // If the view model has not loaded fresh data itself, page 0 is fetched here using
                // the pager's page size.
                if(!viewModel.NewDataRetrieved)
                {
                    pager.PageIndex = 0;
                    var turns = viewModel.GetTurns(0, pager.PageSize);
                    if (turns != null)
                        pager.LoadDynamicItems(0, turns);
                    else
                        pager.LoadDynamicItems(0, Enumerable.Empty<TurnDto>());
                    pager.MoveToFirstPage();
                }
            }
        }
        private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
        {
            // Requests that arrive before the control is loaded are ignored. After that, each
            // request loads exactly the window the pager asks for, starting at e.StartIndex.
            if (IsLoaded)
            {
                var turns = viewModel.GetTurns(e.StartIndex, e.PageSize);
                if(turns != null)
                    pager.LoadDynamicItems(e.StartIndex, turns);
                else
                    pager.LoadDynamicItems(e.StartIndex, Enumerable.Empty<TurnDto>());
            }
        }
        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            double height;
            if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height))
            {
                // Heights over 30 get 40 percent more, and smaller heights become 35. If
                // measurement fails, the grid keeps its default row height.
                e.Height = height > 30 ? height + (height * 0.4) : 35;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Turns a number into one worksheet column letter for building cell references. Any number
        /// without a listed case returns "A".
        /// </summary>
        internal static string GetColumnLetter(int colIndex)
        {
            switch (colIndex)
            {
                case 0:
                    return "A";
                case 2:
                    return "B";
                case 3:
                    return "C";
                case 4:
                    return "D";
                case 5:
                    return "E";
                case 6:
                    return "F";
                case 7:
                    return "G";
                case 8:
                    return "H";
                case 9:
                    return "I";
                case 10:
                    return "J";
                case 11:
                    return "K";
                case 12:
                    return "L";
                case 13:
                    return "M";
                default:
                    return "A";
            }
        }
    }
}
