/*
 * Sizes the grid's rows from their measured content and, on every row-height query, resets each
 * column to fill the remaining width.
 */
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views;
/// <summary>
/// Interaction logic for SurgeryCounterDView.xaml
/// </summary>
public partial class SurgeryCounterDView : UserControl{
	public SurgeryCounterDView() {
		InitializeComponent();
	}
	private void datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e) {
		// A measured height above 35 grows by 40 percent, so 50 becomes 70; smaller heights are
		// raised to 35.
		if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out double height, false)) {
			e.Height = height > 35 ? height + (height * 0.4) : 35;
			e.Handled = true;
		}
		datagrid.Columns.ForEach(a => a.ColumnSizer = GridLengthUnitType.AutoLastColumnFill);
	}
}
