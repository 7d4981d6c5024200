using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Projects.Solratix.Main.ViewModels;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SurgeryReceiveDView.xaml
    /// </summary>
    public partial class SurgeryReceiveDView : UserControl
    {
        private readonly SurgeryReceiveDViewModel viewModel;
        public SurgeryReceiveDView()
        {
            InitializeComponent();
            viewModel = DataContext as SurgeryReceiveDViewModel;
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
