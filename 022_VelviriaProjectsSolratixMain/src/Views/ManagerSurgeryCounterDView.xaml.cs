using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Projects.Solratix.Main.ViewModels;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for ManagerSurgeryCounterDView.xaml
    /// </summary>
    public partial class ManagerSurgeryCounterDView : UserControl
    {
        private readonly ManagerSurgeryCounterDViewModel viewModel;
        public ManagerSurgeryCounterDView()
        {
            InitializeComponent();
            viewModel = DataContext as ManagerSurgeryCounterDViewModel;
        }

        private void datagrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            viewModel.SetSummariesCommand.Execute(e);
        }
    }
}
