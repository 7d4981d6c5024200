/*
 * Code-behind for the add-production dialog: forwards grid edits to AddProductionDViewModel,
 * reporting product picks in the first column and rows that are being added.
 */
using Velviria.Models.Dtos.Production;
using Velviria.Modules.Production.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using System.Windows.Controls;

namespace Velviria.Modules.Production.Main.Views
{
    /// <summary>
    /// Interaction logic for AddProductionDView.xaml
    /// </summary>
    public partial class AddProductionDView : UserControl
    {
        #region ---[ Private ]---
        private readonly AddProductionDViewModel viewModel;
        #endregion ---[ Private ]---

        public AddProductionDView()
        {
            this.InitializeComponent();
            // Read after InitializeComponent so a DataContext set in XAML is already present; if
            // it is not an AddProductionDViewModel, the field is null and both handlers would
            // throw.
            this.viewModel = this.DataContext as AddProductionDViewModel;
        }

        #region ---[ Helper ]---
        private void SfDataGrid_CurrentCellDropDownSelectionChanged(object sender, CurrentCellDropDownSelectionChangedEventArgs e)
        {
            // Only the first column's drop-down changes the component; the grid row index is
            // reduced by one before being passed to ComponentUpdated.
            if (e.RowColumnIndex.ColumnIndex == 0)
            {
                viewModel.ComponentUpdated(e.RowColumnIndex.RowIndex - 1, e.SelectedItem as Models.Entities.TrProducts);
            }
        }

        private void SfDataGrid_RowValidating(object sender, RowValidatingEventArgs e)
        {
            // A row index past the current count marks a row not yet in ProductComponents; with 3
            // components, row index 4 is treated as new and handed to RowAdded.
            if (e.RowIndex > viewModel.ProductComponents.Count)
            {
                this.viewModel.RowAdded(e.RowData as ComponentDto);

            }

        }
        #endregion ---[ Helper ]---
    }
}
