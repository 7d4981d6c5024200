/*
 * Code-behind for the turn dialog. It filters typed text with a letters-and-spaces pattern, which
 * one box requires and another forbids.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for AddTurnDView.xaml
    /// </summary>
    public partial class AddTurnDView : UserControl
    {
        public AddTurnDView()
        {
            InitializeComponent();
        }

        private void TabItem_Selected(object sender, RoutedEventArgs e)
        {
        }

        private static readonly Regex _regex = new Regex("^[\\p{L}\\s]*$"); // Only allows letters and spaces
        private void SfTextBoxExt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // A keystroke is kept only if every character in it is a letter or whitespace; empty
            // text also matches.
            e.Handled = !_regex.IsMatch(e.Text);
        }

        private void SfTextBoxExt_PreviewTextInput_1(object sender, TextCompositionEventArgs e)
        {
            // Blocks letters and whitespace instead, letting digits and symbols through.
            e.Handled = _regex.IsMatch(e.Text);
        }
    }
}
