/*
 * Passes the datagrid's unbound-row queries to commands on its SkinReceiveDViewModel DataContext,
 * so the view model supplies the summary rows.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SkinReceiveDView.xaml
    /// </summary>
    public partial class SkinReceiveDView : UserControl
    {
        private SkinReceiveDViewModel viewModel;
        public SkinReceiveDView()
        {
            InitializeComponent();
            viewModel = DataContext as SkinReceiveDViewModel;
        }
        private void SfDataGrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            // Hands the whole event args to the command, which reads the queried row and sets its
            // value. The handler below does the same for service summaries.
            viewModel.SetReceivesSummariesCommand.Execute(e);
        }

        private void SfDataGrid_QueryUnBoundRow_1(object sender, GridUnBoundRowEventsArgs e)
        {
            viewModel.SetServicesSummariesCommand.Execute(e);
        }
    }
}
