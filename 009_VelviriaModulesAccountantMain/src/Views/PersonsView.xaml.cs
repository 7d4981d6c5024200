using System.ComponentModel;
using System.Windows.Controls;
using Velviria.Modules.Accountant.Main.ViewModels;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class PersonsView : UserControl
{
    private readonly PersonsViewModel viewModel;

    public PersonsView()
    {
        InitializeComponent();
        // The column selector dialog works on the grid's columns and hands back the active set.
        viewModel = DataContext as PersonsViewModel;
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
