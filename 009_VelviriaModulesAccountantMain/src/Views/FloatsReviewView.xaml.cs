/*
 * Keeps the floats review view model's print lists matched to what the two grids show after
 * filtering. When the filter on the group grid or the item grid changes, the handler collects the
 * records left in that grid's view and passes them to SetGroupPrintItems or SetFloatPrintItems.
 * The view model can also raise "SetGroupAsSelected" to check the group control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Velviria.Modules.Accountant.Data.Models.Dto;
using Velviria.Modules.Accountant.Main.ViewModels;
using Syncfusion.Data;
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Modules.Accountant.Main.Views
{
    /// <summary>
    /// Interaction logic for FloatsReviewView.xaml
    /// </summary>
    public partial class FloatsReviewView : UserControl
    {
        #region Fields

        private FloatsReviewViewModel viewModel;

        #endregion Fields
        #region ctor
        public FloatsReviewView()
        {
            InitializeComponent();
            viewModel = this.DataContext as FloatsReviewViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        #endregion ctor
        #region Public/Protected properties and methods

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SetGroupAsSelected")
            {
                // Selecting the group option from the view model lets it switch the view back to
                // groups without holding a reference to the control.
                group.IsChecked = true;
            }
        }

        private void SfDataGrid_FilterChanged(object sender, GridFilterEventArgs e)
        {
            var groups = new List<FloatReviewGroupDto>();
            var items = (sender as SfDataGrid).View;

            // View.Records holds only the records left after the current filter, so the print list
            // matches the rows on screen. Each record's Data is cast to the group DTO.
            foreach (RecordEntry t in items.Records)
            {
                groups.Add(t.Data as FloatReviewGroupDto);
            }

            viewModel.SetGroupPrintItems(groups);
        }

        private void SfDataGrid_ItemFilterChanged(object sender, GridFilterEventArgs e)
        {
            var items = new List<FloatReviewDto>();
            var datagrid = (sender as SfDataGrid).View;

            // This matches the group handler above, but for the item grid; the filtered
            // FloatReviewDto rows become the float print list.
            foreach (RecordEntry t in datagrid.Records)
            {
                items.Add(t.Data as FloatReviewDto);
            }

            viewModel.SetFloatPrintItems(items);
        }

        private void float_IsKeyboardFocusedChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion
    }
}
