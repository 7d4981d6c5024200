using System.ComponentModel;
using Syncfusion.UI.Xaml.Grid.Converter;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class PoorSellReportView : System.Windows.Controls.UserControl
{
    private readonly PoorSellReportViewModel viewModel;

    public PoorSellReportView()
    {
        InitializeComponent();
        viewModel = DataContext as PoorSellReportViewModel;
        viewModel.AllColumns = viewModel.ActiveColumns = datagrid.Columns;
        viewModel.SelectedPersonGroups ??= new();
        SelectedItemsSync.SetItems(personGroups, viewModel.SelectedPersonGroups);
        datagrid.QueryUnBoundRow += (s, e) => viewModel.SetSummariesCommand.Execute(e);
        groupChart.SelectionChanged += (s, e) => viewModel.GroupReportSelectedCommand.Execute(e);
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveColumnsChanged")
            datagrid.Columns = viewModel.ActiveColumns;
        else if (e.PropertyName == "ExportGrid")
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" };
            if (dialog.ShowDialog().GetValueOrDefault())
                datagrid.ExportToExcel(datagrid.View, new ExcelExportingOptions { ExportMode = ExportMode.Value }).Excel.Workbooks[0].SaveAs(dialog.FileName);
        }
    }
}
