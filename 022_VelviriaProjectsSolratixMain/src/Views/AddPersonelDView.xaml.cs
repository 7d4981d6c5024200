/*
 * Code-behind for the personnel dialog that rejects typed input containing anything other than
 * letters and whitespace.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for AddPersonelDView.xaml
    /// </summary>
    public partial class AddPersonelDView : UserControl
    {
        public AddPersonelDView()
        {
            InitializeComponent();
        }

        private static readonly Regex _regex = new Regex("^[\\p{L}\\s]*$"); // Only allows letters and spaces
        private void SfTextBoxExt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true swallows the keystroke: typing 'a' matches the pattern and
            // goes through, while '5' fails it and is dropped.
            e.Handled = !_regex.IsMatch(e.Text);
        }
    }
}
