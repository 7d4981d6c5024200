/*
 * Code-behind of the check print dialog. It loads its XAML and sizes data grid rows to fit their
 * content with extra room.
 */
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Exchequer.Main.Views
{
    /// <summary>
    /// Interaction logic for CheckPrintDView.xaml
    /// </summary>
    public partial class CheckPrintDView : UserControl
    {
        public CheckPrintDView()
        {
            InitializeComponent();
        }

        private void datagrid_QueryRowHeight(object sender, Syncfusion.UI.Xaml.Grid.QueryRowHeightEventArgs e)
        {
            double height;

            if ((sender as SfDataGrid).GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height))
            {
                // Rows measured taller than 30 get 40 percent extra, so 50 becomes 70. Rows of 30
                // or less are fixed at 40. If measuring fails, the grid keeps its default height.
                e.Height = height > 30 ? height + (height * 0.4) : 40;

                e.Handled = true;
            }

        }
    }
}
