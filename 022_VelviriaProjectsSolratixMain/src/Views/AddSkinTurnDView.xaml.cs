/*
 * Code-behind for the skin-turn dialog. It forwards the grid's unbound-row queries to the view
 * model and filters typed text in two opposite ways.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for AddSkinTurnDView.xaml
    /// </summary>
    public partial class AddSkinTurnDView : UserControl
    {
        AddSkinTurnDViewModel viewModel;
        public AddSkinTurnDView()
        {
            InitializeComponent();
            viewModel = DataContext as AddSkinTurnDViewModel;
        }

        private void SfDataGrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            // Relies on DataContext having been an AddSkinTurnDViewModel when the constructor ran;
            // SetSummariesCommand receives the raw grid event args.
            viewModel.SetSummariesCommand.Execute(e);
        }

        private static readonly Regex _regex = new Regex("^[\\p{L}\\s]*$"); // Only allows letters and spaces
        private void SfTextBoxExt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !_regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Inverse of the filter above: letters and spaces are dropped, so '5' passes and 'a' is
        /// blocked.
        /// </summary>
        private void SfTextBoxExt_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            e.Handled = _regex.IsMatch(e.Text);
        }
    }
}
