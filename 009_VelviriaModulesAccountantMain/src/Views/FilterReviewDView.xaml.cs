/*
 * Code-behind for a filter dialog that tells its view model whether the user is stepping through
 * suggestions with the arrow keys.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velviria.Modules.Accountant.Main.ViewModels;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for FilterReviewDView.xaml
    /// </summary>
    public partial class FilterReviewDView : UserControl
    {
        #region Fields

        private FilterReviewDViewModel viewModel;

        #endregion Fields
        #region ctor
        public FilterReviewDView()
        {
            this.InitializeComponent();
            this.viewModel = this.DataContext as FilterReviewDViewModel;
        }

        /// <summary>
        /// Runs in the tunnelling preview phase, before the text box handles the key, so the flag
        /// is current by then. Up or Down sets it, and any other key clears it.
        /// </summary>
        private void SfTextBoxExt_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                viewModel.IsNavigatingSuggestions = true;
            }
            else
            {
                viewModel.IsNavigatingSuggestions = false;
            }
        }

        #endregion ctor
    }
}
