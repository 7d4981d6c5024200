/*
 * Hosts a paged grid of turn records and reacts to string-named signals raised through the view
 * model's PropertyChanged event. A refresh signal reloads the first page, and on-demand pager
 * requests fetch later pages through the same view model query. An export signal writes the grid
 * to an .xlsx workbook and turns the text in numeric columns into real numbers. A column signal
 * swaps the grid's columns for the view model's current set.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;
using Syncfusion.XlsIO;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Data.Extensions;
using Microsoft.Win32;
using System.ComponentModel;
using System.Text;

namespace Velviria.Projects.Solratix.Main.Views;
/// <summary>
/// Interaction logic for SkinTurnListView.xaml
/// </summary>
public partial class SkinTurnListView : UserControl {
	private SkinTurnListViewModel viewModel;

	public SkinTurnListView() {
		InitializeComponent();
		// The view model is read from DataContext right after InitializeComponent, so it must be
		// set by then; if it is null, the next line throws.
		viewModel = DataContext as SkinTurnListViewModel;
		viewModel.PropertyChanged += ViewModel_PropertyChanged;
		// Both properties receive the grid's own column collection instance, so at start the full
		// set and the active set are the same object.
		viewModel.AllColumns = datagrid.Columns;
		viewModel.ActiveColumns = datagrid.Columns;
	}

	private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
		if (e.PropertyName == "RefreshFactors") {
			pager.MoveToFirstPage();
			// When NewDataRetrieved is true, no page is fetched here and only the move to the
			// first page happens.
			if (!viewModel.NewDataRetrieved) {
				pager.PageIndex = 0;
				var result = viewModel.GetTurns(0, pager.PageSize);
				// A null result still loads an empty sequence, so the pager always receives a page
				// at index 0.
				if (result != null) {
					pager.LoadDynamicItems(0, result);
				} else
					pager.LoadDynamicItems(0, Enumerable.Empty<Data.Dtos.TurnDto>());

				pager.MoveToFirstPage();
			}
		}

		if (e.PropertyName == "ExportGrid") {
			var dlg = new SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" };
			if (dlg.ShowDialog().GetValueOrDefault()) {
				string file = dlg.FileName;
				var excelExportingOptions = new ExcelExportingOptions
				{
					ExportAllPages = true,
					ExportMode = ExportMode.Value,
					ExportPageOptions = ExportPageOptions.AllPages
				};

				var workbook = datagrid.ExportToExcel(datagrid.View, excelExportingOptions).Excel.Workbooks[0];
				// Counts the data rows plus one header row: with 10 source items, the styled range
				// covers rows 1 to 11.
				var lstRows = datagrid.View.SourceCollection.AsQueryable().Count() + 1;
				var lstCols = datagrid.Columns.Count();
				IWorksheet sheet = workbook.Worksheets[0];
				// Maps each numeric column's position to a sheet column letter by passing the
				// position plus one; a numeric column at position 3 asks for 4 and gets "D".
				var dic = datagrid.Columns.Where(a => a is GridNumericColumn).ToDictionary(a => datagrid.Columns.IndexOf(a), a => GetColumnLetter(datagrid.Columns.IndexOf(a) + 1));
				foreach (var item in dic)
					for (var i = 1; i <= sheet.Rows.Length; i++) {
						double result;
						string row = i.ToString();
						if (double.TryParse(sheet.Range[item.Value + row].Value, out result)) {
							sheet.Range[item.Value + row].Number = result;
							sheet.Range[item.Value + row].NumberFormat = determineNumberFormat(result);
						}
					}

				// Layout is applied only to the rectangle spanning the header and data rows and
				// the grid's columns.
				workbook.ActiveSheet.Range[1, 1, lstRows, lstCols].AutofitColumns();
				workbook.ActiveSheet.Range[1, 1, lstRows, lstCols].RowHeight = 25;
				workbook.ActiveSheet.Range[1, 1, lstRows, lstCols].VerticalAlignment = ExcelVAlign.VAlignCenter;
				workbook.ActiveSheet.Range[1, 1, lstRows, lstCols].HorizontalAlignment = ExcelHAlign.HAlignCenter;
				workbook.ActiveSheet.Range[1, 1, lstRows, lstCols].WrapText = true;
				workbook.SaveAs(file);
				// The message is shown only after SaveAs has been called on the workbook.
				MessageBox.Show("عملیات با موفقیت انجام شد", "پیغام", MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}
		// Builds a format with as many zeros as the length of the text from the last dot, counting
		// the dot itself: 12.5 gives ".5", length 2, so "#,##0.00", while 7 has no dot and gives
		// "#,##0".
		string determineNumberFormat(double value) {
			int decimalCount = 0;

			if (value.ToString().LastIndexOf(".") >= 0)
				decimalCount = value.ToString().Substring(value.ToString().LastIndexOf("."))?.Length ?? 0;

			var format = new StringBuilder("#,##0");

			if (decimalCount > 0)
				format.Append(".");

			format.Append(new string('0', decimalCount));
			return format.ToString();
		}

		if (e.PropertyName == "ActiveColumnsChanged") {
			// Replaces the grid's column collection with the view model's ActiveColumns object.
			datagrid.Columns = viewModel.ActiveColumns;
		}
	}

	private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) {
		// Requests that arrive before the control is loaded are ignored.
		if (IsLoaded) {
			var result = viewModel.GetTurns(e.StartIndex, e.PageSize);
			if (result != null) {
				pager.LoadDynamicItems(e.StartIndex, result);
			} else
				pager.LoadDynamicItems(e.StartIndex, Enumerable.Empty<Data.Dtos.TurnDto>());
		}
	}

	private void datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e) {
		// A measured row taller than 30 grows by half again, so 40 becomes 60, and shorter rows
		// are set to 40. If measuring returns false, the default height stands.
		if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out double height, false)) {

			e.Height = height > 30 ? height + (height * 0.5) : 40;
			e.Handled = true;

		}
	}
	/// <summary>
	/// Returns letters only for positions 2 to 13 (2 gives "B", 13 gives "M"); 0, 1 and every other
	/// value return "A".
	/// </summary>
	internal static string GetColumnLetter(int colIndex) {
		switch (colIndex) {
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
