/*
 * Code-behind for a view whose receive_grid rows are resized by the same measured-height rule as
 * the turns list.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for TurnProfileDView.xaml
    /// </summary>
    public partial class TurnProfileDView : UserControl
    {
        public TurnProfileDView()
        {
            InitializeComponent();
        }

        private void SfDataGrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            if (receive_grid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out double height))
            {
                // Measured heights above 30 grow by 40%, so 40 becomes 56; shorter rows get a
                // fixed 35.
                e.Height = height > 30 ? height + height * 0.4 : 35;
                e.Handled = true;
            }
        }
    }
}
