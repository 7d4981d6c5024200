using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Projects.Solratix.Main.ViewModels;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for ManagerCheckCounterDView.xaml
    /// </summary>
    public partial class ManagerCheckCounterDView : UserControl
    {
        private readonly ManagerCheckCounterDViewModel viewModel;
        public ManagerCheckCounterDView()
        {
            InitializeComponent();
            viewModel = DataContext as ManagerCheckCounterDViewModel;
        }

        private void datagrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            viewModel.SetSummariesCommand.Execute(e);
        }
    }
}
