/*
 * Hosts the turns grid and a data pager that loads each page on demand from the view model. It
 * also reacts to view-model property notifications by exporting the grid to Excel, reloading from
 * the first page, or swapping the visible columns. The constructor takes the view model from the
 * DataContext set in XAML, hands it the grid's column collection, and hooks the property-change
 * and row-height handlers. Every page load calls GetTurns with a start index and page size. A
 * shared flag stops the pager's two paging events from loading the same page twice.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Microsoft.Win32;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;
using Syncfusion.XlsIO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for TurnListView.xaml
    /// </summary>
    public partial class TurnListView : UserControl
    {
        /// <summary>
        /// Read from DataContext once in the constructor; every handler below assumes it is
        /// non-null.
        /// </summary>
        private readonly TurnListViewModel viewModel;
        /// <summary>
        /// Set by OnDemandLoading and cleared by PageIndexChanged, so a page already loaded on
        /// demand is not fetched again when the index change follows.
        /// </summary>
        private bool paginationHandled = false;
        public TurnListView()
        {
            this.InitializeComponent();
            // Relies on XAML having set DataContext to a TurnListViewModel during
            // InitializeComponent; otherwise this is null and the next line throws.
            this.viewModel = DataContext as TurnListViewModel;
            this.viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // Both properties get the grid's own column collection, so at first every column
            // counts as active.
            this.viewModel.AllColumns = this.datagrid.Columns;
            this.viewModel.ActiveColumns = this.datagrid.Columns;
            this.datagrid.QueryRowHeight += Datagrid_QueryRowHeight;
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            // Only rows the sizer can measure are overridden; the others keep the grid's default
            // height.
            if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out double height))
            {
                // Tall content gets 40% extra room, so a measured 50 becomes 70, and anything up
                // to 30 is fixed at 35.
                e.Height = height > 30 ? height + height * 0.4 : 35;
                e.Handled = true;
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The view model requests an export by raising a change for ExportGrid; the property's
            // value is never read.
            if (e.PropertyName == nameof(viewModel.ExportGrid))
            {
                var dialog = new SaveFileDialog
                {
                    DefaultExt = ".xlsx",
                    Filter = "Excel documents (.xlsx)|*.xlsx"
                };

                if (dialog.ShowDialog() == true)
                {
                    string filename = dialog.FileName;

                    // Exports every page of the view and writes cell values rather than display
                    // text.
                    ExcelExportingOptions exportOption = new()
                    { 
                        ExportAllPages = true, 
                        ExportMode = ExportMode.Value, 
                        ExportPageOptions = ExportPageOptions.Default 
                    };

                    var wk = this.datagrid.ExportToExcel(this.datagrid.View, exportOption).Excel.Workbooks[0];
                    // One sheet row per source item plus the header row; this bounds the range
                    // that is styled below.
                    var rows = this.datagrid.View.SourceCollection.AsQueryable().Count() +
                               1;
                    var cols = this.datagrid.Columns.Count();
                    IWorksheet sheet = wk.Worksheets[0];

                    // Maps each numeric column's zero-based grid index to its sheet column letter,
                    // passing GetColumn the one-based position.
                    Dictionary<int, string> numColumns = this.datagrid.Columns
                                           .Where(a => a is GridNumericColumn)
                                           .ToDictionary(a => this.datagrid.Columns.IndexOf(a), a => GetColumn(this.datagrid.Columns.IndexOf(a) + 1));
                    foreach (var column in numColumns)
                    {
                        // Each cell in a numeric column whose text parses as a double is rewritten
                        // as a real number with a matching format; cells that don't parse stay
                        // unchanged.
                        for (int rowIndex = 1; rowIndex <= sheet.Rows.Length; rowIndex++)
                        {
                            var strIndex = rowIndex.ToString();
                            if (double.TryParse(sheet.Range[column.Value + strIndex].Value, out var number))
                            {
                                sheet.Range[column.Value + strIndex].Number = number;
                                sheet.Range[column.Value + strIndex].NumberFormat = determineNumberFormat(number);
                            }
                        }
                    }

                    // Styling runs after the number conversion, over the header and data rows and
                    // all grid columns.
                    wk.ActiveSheet.Range[1, 1, rows, cols].AutofitColumns();
                    wk.ActiveSheet.Range[1, 1, rows, cols].RowHeight = 25;
                    wk.ActiveSheet.Range[1, 1, rows, cols].VerticalAlignment = ExcelVAlign.VAlignCenter;
                    wk.ActiveSheet.Range[1, 1, rows, cols].HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    wk.ActiveSheet.Range[1, 1, rows, cols].WrapText = true;
                    wk.SaveAs(filename);
                    // Reached only after SaveAs returns without throwing.
                    MessageBox.Show("عملیات با موفقیت انجام شد", "پیغام", MessageBoxButton.OK, MessageBoxImage.Information);
                }

                // Formats always carry thousands separators; a value whose string form has no '.'
                // gets plain "#,##0", otherwise zeros are appended after a '.', counted from the
                // text length starting at the last '.'.
                static string determineNumberFormat(double value)
                {
                    int decimalPlaces = 0;
                    if (value.ToString().LastIndexOf(".") >= 0)
                    {
                        decimalPlaces = value.ToString().Substring(value.ToString().LastIndexOf("."))?.Length ?? 0;
                    }

                    var formatBuilder = new StringBuilder("#,##0");
                    if (decimalPlaces > 0)
                    {
                        formatBuilder.Append(".");
                    }
                    formatBuilder.Append(new string('0', decimalPlaces));
                    return formatBuilder.ToString();
                }
            }


            if (e.PropertyName == nameof(viewModel.RefreshFactors))
            {
                // While the view model is locked, a refresh request is ignored entirely.
                if (viewModel.IsLock) return;
                this.pager.MoveToFirstPage();
                // Only when NewDataRetrieved is false does this handler fetch the first page
                // itself.
                if (!viewModel.NewDataRetrieved)
                {
                    this.pager.PageIndex = 0;
                    var enumerableResult = viewModel.GetTurns(0, this.pager.PageSize);

                    // A null result becomes an empty sequence, so the pager receives zero items
                    // instead of null.
                    if (enumerableResult != null)
                        this.pager.LoadDynamicItems(0, enumerableResult);
                    else
                        this.pager.LoadDynamicItems(0, Enumerable.Empty<Data.Dtos.TurnDto>());

                    this.pager.MoveToFirstPage();
                }

            }

            if (e.PropertyName == nameof(viewModel.ActiveColumnsChanged))
            {
                // Replaces the grid's columns with the view model's current column set.
                this.datagrid.Columns = viewModel.ActiveColumns;
            }
        }

        private void pager_OnDemandLoading(object sender, Syncfusion.UI.Xaml.Controls.DataPager.OnDemandLoadingEventArgs e)
        {
            // Before the control has loaded nothing is fetched and the flag stays false, leaving
            // the load to PageIndexChanged.
            if (this.IsLoaded)
            {
                var enumerableResult = viewModel.GetTurns(e.StartIndex, e.PageSize);

                if (enumerableResult != null)
                    this.pager.LoadDynamicItems(e.StartIndex, enumerableResult);
                else
                    this.pager.LoadDynamicItems(e.StartIndex, Enumerable.Empty<Data.Dtos.TurnDto>());

                paginationHandled = true;
            }
        }

        private void pager_PageIndexChanged(object sender, Syncfusion.UI.Xaml.Controls.DataPager.PageIndexChangedEventArgs e)
        {
            if (!paginationHandled)
            {
                // Pages are zero-based: page 2 with a page size of 20 starts at item 40.
                var startIndex = e.NewPageIndex * this.pager.PageSize;
                var enumerableResult = viewModel.GetTurns(startIndex, this.pager.PageSize);

                if (enumerableResult != null)
                    this.pager.LoadDynamicItems(startIndex, enumerableResult);
                else
                    this.pager.LoadDynamicItems(startIndex, Enumerable.Empty<Data.Dtos.TurnDto>());
            }

            // Reset on every index change, so only the first change after an on-demand load is
            // skipped.
            paginationHandled = false;
        }

        /// <summary>
        /// Returns the sheet column letters for a one-based column number; numbers above 13 use
        /// letters in base 26, so 14 gives "N" and 27 gives "AA".
        /// </summary>
        internal static string GetColumn(int colIndex)
        {
            switch (colIndex)
            {
                case 0: return "A";
                case 2: return "B";
                case 3: return "C";
                case 4: return "D";
                case 5: return "E";
                case 6: return "F";
                case 7: return "G";
                case 8: return "H";
                case 9: return "I";
                case 10: return "J";
                case 11: return "K";
                case 12: return "L";
                case 13: return "M";
                default:
                    // Unlisted numbers of 13 or less, which includes 1 and negatives, map to "A".
                    if (colIndex <= 13) return "A";
                    var letters = string.Empty;
                    while (colIndex > 0)
                    {
                        // Decrementing before the remainder maps 1–26 to A–Z with no zero digit:
                        // 26 gives "Z" and 28 gives "AB".
                        colIndex--;
                        letters = (char)('A' + colIndex % 26) + letters;
                        colIndex /= 26;
                    }
                    return letters;
            }
        }
    }
}
