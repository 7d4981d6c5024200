using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Modules.Exchequer.ViewModels;

namespace Velviria.Modules.Exchequer.Views
{
    // Hands each grid's selection collection to the view model, and each grid's summary row to
    // the matching summary command.
    public partial class ManagerChequesView : UserControl
    {
        private readonly ManagerChequesViewModel viewModel;

        public ManagerChequesView()
        {
            InitializeComponent();
            viewModel = DataContext as ManagerChequesViewModel;
            viewModel.SelectedReceiveCheques = receiveGrid.SelectedItems;
            viewModel.SelectedJaryanCheques = jaryanGrid.SelectedItems;
            viewModel.SelectedVagozarCheques = vagozarGrid.SelectedItems;
            viewModel.SelectedBackCheques = backGrid.SelectedItems;
        }

        private void Grid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            var command = sender == receiveGrid ? viewModel.SetReceivedSummariesCommand
                : sender == jaryanGrid ? viewModel.SetJaryanSummariesCommand
                : sender == vagozarGrid ? viewModel.SetVagozarSummariesCommand
                : viewModel.SetBackSummariesCommand;
            command.Execute(e);
        }
    }
}
