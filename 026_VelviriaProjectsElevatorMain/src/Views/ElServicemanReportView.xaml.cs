/*
 * Hosts the serviceman report and sizes rows of its named grid from their content.
 */
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElServicemanReportView.xaml
    /// </summary>
    public partial class ElServicemanReportView : UserControl
    {
        public ElServicemanReportView()
        {
            InitializeComponent();
        }
        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex,
                      new GridRowSizingOptions(),
                      out double result, false))
            {
                // Rows measured above 30 get 40 percent more, so 50 becomes 70; rows of 30 or less
                // are set to 35.
                e.Height = result > 30 ? result + (result * 0.4) : 35;

                e.Handled = true;
            }
        }
    }
}
