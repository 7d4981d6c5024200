using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Projects.Solratix.Main.ViewModels;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SurgeryProfileDView.xaml
    /// </summary>
    public partial class SurgeryProfileDView : UserControl
    {
        private readonly SurgeryProfileDViewModel viewModel;
        public SurgeryProfileDView()
        {
            InitializeComponent();
            viewModel = DataContext as SurgeryProfileDViewModel;
        }

        private void SfDataGrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            viewModel.SetReceivesSummariesCommand.Execute(e);
        }

        private void SfDataGrid_QueryUnBoundRow_1(object sender, GridUnBoundRowEventsArgs e)
        {
            viewModel.SetServicesSummariesCommand.Execute(e);
        }
    }
}
