/*
 * Code-behind for the surgery dialog that passes each unbound-row query from its data grid to the
 * view model's SetSummariesCommand.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for AddSurgeryDView.xaml
    /// </summary>
    public partial class AddSurgeryDView : UserControl
    {
        AddSurgeryDViewModel viewModel;
        public AddSurgeryDView()
        {
            InitializeComponent();
            viewModel = DataContext as AddSurgeryDViewModel;
        }

        private void SfDataGrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            // viewModel is captured once in the constructor, so a DataContext that is set or
            // replaced afterwards is not seen here.
            viewModel.SetSummariesCommand.Execute(e);
        }
    }
}
