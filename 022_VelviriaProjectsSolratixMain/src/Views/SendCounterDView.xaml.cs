/*
 * Fits each row of the datagrid to its content and adds padding.
 */
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SendCounterDView.xaml
    /// </summary>
    public partial class SendCounterDView : UserControl
    {
        public SendCounterDView()
        {
            InitializeComponent();
        }
        private void datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            double height;
            if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height))
            {
                // Measured heights over 30 get 40 percent more, so 40 becomes 56. A height of 30
                // or less is set to 35.
                e.Height = height > 30 ? height + (height * 0.4) : 35;
                e.Handled = true;
            }
        }
    }
}
