/*
 * Code-behind for the doctor dialog. It copies the two time pickers' values into the view model as
 * time-of-day spans and limits a text box to letters and spaces.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.Windows.Controls.Input;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for AddDoctorDView.xaml
    /// </summary>
    public partial class AddDoctorDView : UserControl
    {
        AddDoctorDViewModel viewModel;
        public AddDoctorDView()
        {
            InitializeComponent();
            // Reads DataContext right after InitializeComponent. If no AddDoctorDViewModel is set
            // by then, viewModel stays null and both picker handlers do nothing.
            viewModel = DataContext as AddDoctorDViewModel;
        }

        private void SfTimePicker_ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The new value is converted to a string and parsed again, and only its time part is
            // kept: a value that parses to a moment at 14:30 sets From to 14:30:00. A null or
            // unparsable value leaves From unchanged.
            if (viewModel != null && DateTime.TryParse(e.NewValue?.ToString(), out DateTime fromVal))
            {
                viewModel.From = fromVal.TimeOfDay;
            }
        }

        private void SfTimePicker_ValueChanged_1(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (viewModel != null && DateTime.TryParse(e.NewValue?.ToString(), out DateTime untilVal))
            {
                viewModel.Until = untilVal.TimeOfDay;
            }
        }

        /// <summary>
        /// \p{L} matches any Unicode letter, so Persian and Latin letters pass, while digits and
        /// punctuation fail.
        /// </summary>
        private static readonly Regex _regex = new Regex("^[\\p{L}\\s]*$"); // Only allows letters and spaces
        private void SfTextBoxExt_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !_regex.IsMatch(e.Text);
        }
    }
}
