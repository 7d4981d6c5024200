/*
 * Sizes each row of the datagrid from its content with extra padding, and on every size query sets
 * all columns to star sizing so that they share the grid's width.
 */
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PersonelEditCounterDView.xaml
    /// </summary>
    public partial class PersonelEditCounterDView : UserControl
    {
        public PersonelEditCounterDView()
        {
            InitializeComponent();
        }
        private void datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            double height;
            if(datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height))
            {
                // A measured height over 30 grows by 40 percent, so 50 becomes 70. A height of 30
                // or less is set to 35.
                e.Height = height > 30 ? height + (height * 0.4) : 35;
                e.Handled = true;
            }
            datagrid.Columns.ForEach(a => a.ColumnSizer = GridLengthUnitType.Star);
        }
    }
}
