/*
 * Code-behind for a view whose Syncfusion data grid calls Datagrid_QueryRowHeight for each row, so
 * every row height comes from measured content plus padding.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows;

namespace Velviria.Projects.Elevator.Main.Views
{
public partial class ElServicePlanView
{

        public ElServicePlanView()
        {
            InitializeComponent();
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            double height;

            bool gotHeight = (sender as SfDataGrid).GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height);
            if (gotHeight)
            {
                // Measured heights above 30 grow by 40 percent, so 50 becomes 70, while 30 or less
                // is fixed at 35.
                e.Height = height > 30 ? height + (height * 0.4) : 35;
                e.Handled = true;
            }
        }
    }
}
