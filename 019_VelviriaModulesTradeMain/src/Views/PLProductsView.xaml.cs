using System.ComponentModel;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class PLProductsView : System.Windows.Controls.UserControl
{
    private readonly PLProductsViewModel viewModel;

    public PLProductsView()
    {
        InitializeComponent();
        // The column selector dialog works on the grids' columns and hands back the active sets.
        viewModel = DataContext as PLProductsViewModel;
        viewModel.AllCatColumns = viewModel.ActiveCatColumns = catGrid.Columns;
        viewModel.AllProductColumns = viewModel.ActiveProductColumns = productGrid.Columns;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveCatColumnsChanged")
            catGrid.Columns = viewModel.ActiveCatColumns;
        else if (e.PropertyName == "ActiveProductColumnsChanged")
            productGrid.Columns = viewModel.ActiveProductColumns;
        else if (e.PropertyName == "ExportCatGrid")
            Export(catGrid);
        else if (e.PropertyName == "ExportProductGrid")
            Export(productGrid);
    }

    private static void Export(SfDataGrid grid)
    {
        var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" };
        if (dialog.ShowDialog().GetValueOrDefault())
            grid.ExportToExcel(grid.View, new ExcelExportingOptions { ExportMode = ExportMode.Value }).Excel.Workbooks[0].SaveAs(dialog.FileName);
    }
}
