/*
 * Code-behind for a view whose Syncfusion data grid sizes each row from its measured content, with
 * the same rule used by the service plan view.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows;

namespace Velviria.Projects.Elevator.Main.Views
{
    public partial class ElSubmitServiceView 
    {

        public ElSubmitServiceView()
        {
            InitializeComponent();
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            double height;

            // GetAutoRowHeight measures the row's content; when it returns false, the event is
            // left unhandled and the grid keeps its default height.
            bool gotHeight = (sender as SfDataGrid).GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height);
            if (gotHeight)
            {
                // A measured height of 20 gives 35, and 100 gives 140.
                e.Height = height > 30 ? height + (height * 0.4) : 35;
                e.Handled = true;
            }
        }
    }
}
