using System.Windows.Controls;
using Velviria.Modules.Exchequer.ViewModels;

namespace Velviria.Modules.Exchequer.Views
{
    // Hands the grids' selection collections to the view model and loads the cheques when shown.
    public partial class PaidChequesView : UserControl
    {
        public PaidChequesView()
        {
            InitializeComponent();
            var viewModel = DataContext as PaidChequesViewModel;
            viewModel.SelectedPaidCheques = paidGrid.SelectedItems;
            viewModel.SelectedVosuledCheques = vosuledGrid.SelectedItems;
            Loaded += (_, _) => viewModel.RefreshCommand.Execute();
        }
    }
}
