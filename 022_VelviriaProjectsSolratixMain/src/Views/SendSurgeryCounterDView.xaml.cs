/*
 * Holds its SendSurgeryCounterDViewModel DataContext and sizes the datagrid's rows from their
 * content.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SendSurgeryCounterDView.xaml
    /// </summary>
    public partial class SendSurgeryCounterDView : UserControl
    {
        private SendSurgeryCounterDViewModel viewModel;
        public SendSurgeryCounterDView()
        {
            InitializeComponent();
            // The XAML must assign a SendSurgeryCounterDViewModel as DataContext. Otherwise the
            // cast leaves the field null.
            viewModel = DataContext as SendSurgeryCounterDViewModel;
        }
        private void datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            double height;
            if (datagrid.GridColumnSizer.GetAutoRowHeight(e.RowIndex, new GridRowSizingOptions(), out height))
            {
                // The threshold here is 35: a measured 40 becomes 56, and any height of 35 or less
                // becomes 35.
                e.Height = height > 35 ? height + (height * 0.4) : 35;
                e.Handled = true;
            }
        }
    }
}
