/*
 * Shows surgeries in a paged grid whose visible columns switch between a default set and a
 * check-list set when a toggle button changes. Both sets are built by picking positions from an
 * immutable snapshot of the columns declared in XAML. The view model signals a first-page reload
 * or a column swap through PropertyChanged, and pager requests fetch further pages from it.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Syncfusion.UI.Xaml.Grid;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Data.Extensions;
using Syncfusion.XlsIO;
using Syncfusion.UI.Xaml.Grid.Converter;
using Microsoft.Win32;
using System.ComponentModel;

namespace Velviria.Projects.Solratix.Main.Views
{
	/// <summary>
	/// Interaction logic for SurgeryListView.xaml
	/// </summary>
	public partial class SurgeryListView : UserControl
	{
		SurgeryListViewModel viewModel;
		ImmutableList<GridColumn> allCols;
		/// <summary>
		/// Both lists hold positions in allCols, in declared XAML order; the check-list positions
		/// reach 19, so at least 20 columns must be declared.
		/// </summary>
		List<int> defaultColumns = new() { 0,1, 2,3 , 4, 5, 6, 7, 8, 9, 10,11 };
		List<int> checkListColumns = new() { 0,1,  4, 7,8, 12, 13, 14, 15, 16, 17, 18 , 19 };


		public SurgeryListView()
		{
			InitializeComponent();
			viewModel = DataContext as SurgeryListViewModel;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;
			allCols = datagrid.Columns.ToImmutableList();
			// A separate Columns collection holding every declared column goes to AllColumns, so
			// later clearing of the grid's own collection leaves it intact.
			Columns declaredCols = new();
			foreach (var col in allCols)
				declaredCols.Add(col);
			viewModel.AllColumns = declaredCols;
			datagrid.QueryRowHeight += Datagrid_QueryRowHeight;
			// The defaults are applied before ActiveColumns is set, so the view model starts with
			// the default set.
			GetDefaultColumns();
			viewModel.ActiveColumns = datagrid.Columns;
		}

		private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e) {
			if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out double height, false)) {
				// A measured height above 35 grows by 40 percent; smaller heights become 35.
				e.Height = height > 35 ? height + (height * 0.4) : 35;
				e.Handled = true;
			}
			datagrid.Columns.ForEach(a => a.ColumnSizer = GridLengthUnitType.AutoLastColumnFill);
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "RefreshFactors")
			{
				pager.MoveToFirstPage();
				if (!viewModel.NewDataRetrieved)
				{
					pager.PageIndex = 0;
					var result = viewModel.GetSurgeries(0, pager.PageSize);
					if (result != null)
					{
						pager.LoadDynamicItems(0, result);
					}
					else
						pager.LoadDynamicItems(0, Enumerable.Empty<Data.Dtos.TurnDto>().ToList());

					pager.MoveToFirstPage();
				}
			}
			
			if (e.PropertyName == "ActiveColumnsChanged")
			{
				datagrid.Columns = viewModel.ActiveColumns;
			}
		}

		private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
		{
			if (IsLoaded)
			{
				var result = viewModel.GetSurgeries(e.StartIndex, e.PageSize);
				// A null or empty page loads an empty list at index 0 rather than at the requested
				// start index.
				if (result != null && result.Any())
				{
					pager.LoadDynamicItems(e.StartIndex, result);
				}
				else
					pager.LoadDynamicItems(0, Enumerable.Empty<Data.Dtos.SurgeryDto>());
			}
		}

		private void ToggleButton_Checked(object sender, RoutedEventArgs e) {
			datagrid.Columns.Clear();

			Columns cols = new();

			for (int i = 0; i < checkListColumns.Count; i++) {
				cols.Add(allCols[checkListColumns[i]]);
				cols[i].ColumnSizer = GridLengthUnitType.AutoLastColumnFill;
			}
			datagrid.Columns = cols;
			// Once the new set is on the grid, every column is switched to Auto, replacing the
			// fill sizing set in the loop.
			datagrid.Columns.ForEach(a => a.ColumnSizer = GridLengthUnitType.Auto);

		}
		private void GetDefaultColumns() {
			datagrid.Columns.Clear();
			Columns cols = new();

			for (int i = 0; i < defaultColumns.Count; i++) {
				cols.Add(allCols[defaultColumns[i]]);
				cols[i].ColumnSizer = GridLengthUnitType.AutoLastColumnFill;
			}
			datagrid.Columns = cols;
			datagrid.Columns.ForEach(a => a.ColumnSizer = GridLengthUnitType.Auto);

		}

		private void ToggleButton_Unchecked(object sender, RoutedEventArgs e) {
			GetDefaultColumns();
		}
	}
}
