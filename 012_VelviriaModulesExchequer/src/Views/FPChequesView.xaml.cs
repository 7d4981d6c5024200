using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Modules.Exchequer.ViewModels;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class FPChequesView : UserControl
    {
        public FPChequesView()
        {
            InitializeComponent();
        }

        // The summary row asks the view model for its totals.
        private void datagrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e) =>
            (DataContext as FPChequesViewModel)?.SetSummariesCommand.Execute(e);
    }
}
