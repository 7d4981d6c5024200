/*
 * Code-behind for a dialog that picks up its AddPersonGroupDViewModel from the DataContext and
 * subscribes to its property changes. The handler does nothing yet, so every notification from the
 * view model is ignored.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Velviria.Modules.Accountant.Main.ViewModels;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for AddPersonGroupDView.xaml
    /// </summary>
    /// 
    public partial class AddPersonGroupDView : UserControl
    {
        #region Fields

        private AddPersonGroupDViewModel viewModel;

        #endregion Fields
        #region ctor
        public AddPersonGroupDView()
        {
            InitializeComponent();
            // The cast relies on DataContext already holding an AddPersonGroupDViewModel once
            // InitializeComponent returns; any other value leaves viewModel null, and the
            // subscription below then throws.
            viewModel = this.DataContext as AddPersonGroupDViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        #endregion ctor
        #region Public/Protected properties and methods

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        #endregion
    }
}
