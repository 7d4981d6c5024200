/*
 * Forwards the row record of each edited grid cell to the view model, which is taken from
 * DataContext at construction.
 */
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views;
/// <summary>
/// Interaction logic for SurgeryConfirmDView.xaml
/// </summary>
public partial class SurgeryConfirmDView : UserControl
{
    private SurgeryConfirmDViewModel viewModel;

    public SurgeryConfirmDView()
    {
        InitializeComponent();
        viewModel = DataContext as SurgeryConfirmDViewModel;
    }

    private void SfDataGrid_CurrentCellValueChanged(object sender, CurrentCellValueChangedEventArgs e)
    {
        // The record is cast with as, so a row of any other type reaches SurgeryServiceEdited as
        // null.
        viewModel.SurgeryServiceEdited(e.Record as Data.Dtos.SurgeryServiceDto);
    }
}
