using System.ComponentModel;
using Syncfusion.UI.Xaml.Grid.Converter;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class BreakingReportView : System.Windows.Controls.UserControl
{
    private readonly BreakingReportViewModel viewModel;

    public BreakingReportView()
    {
        InitializeComponent();
        viewModel = DataContext as BreakingReportViewModel;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "ActiveColumnsChanged")
            resultGrid.Columns = viewModel.ActiveColumns;
        else if (e.PropertyName == "ExportGrid")
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" };
            if (dialog.ShowDialog().GetValueOrDefault())
                resultGrid.ExportToExcel(resultGrid.View, new ExcelExportingOptions { ExportMode = ExportMode.Value }).Excel.Workbooks[0].SaveAs(dialog.FileName);
        }
    }
}
