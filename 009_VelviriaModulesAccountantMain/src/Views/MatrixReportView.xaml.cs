using System.ComponentModel;
using System.Windows.Controls;
using Velviria.Modules.Accountant.Main.ViewModels;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class MatrixReportView : UserControl
{
    private readonly MatrixReportViewModel viewModel;

    public MatrixReportView()
    {
        InitializeComponent();
        // The column selector dialog works on the grid's columns and hands back the active set.
        viewModel = DataContext as MatrixReportViewModel;
        viewModel.AllColumns = grid.Columns;
        viewModel.ActiveColumns = grid.Columns;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveColumnsChanged")
            grid.Columns = viewModel.ActiveColumns;
    }
}
