using System.ComponentModel;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.Grid.Converter;
using Velviria.Projects.Argon.Main.ViewModels;

namespace Velviria.Projects.Argon.Main.Views
{
    // The grid's columns are the view model's column set; its signals show the chosen columns or
    // export the grid to an Excel file; the summary row asks the view model.
    public partial class ArgonWeightBalanceView : UserControl
    {
        private readonly ArgonWeightBalanceViewModel viewModel;

        public ArgonWeightBalanceView()
        {
            InitializeComponent();
            viewModel = DataContext as ArgonWeightBalanceViewModel;
            viewModel.AllColumns = viewModel.ActiveColumns = grid.Columns;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveColumnsChanged")
                grid.Columns = viewModel.ActiveColumns;
            else if (e.PropertyName == "ExportGrid")
            {
                var dialog = new Microsoft.Win32.SaveFileDialog { DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" };
                if (dialog.ShowDialog().GetValueOrDefault())
                    grid.ExportToExcel(grid.View, new ExcelExportingOptions { ExportMode = ExportMode.Value }).Excel.Workbooks[0].SaveAs(dialog.FileName);
            }
        }

        private void grid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e) => viewModel.SetSummariesCommand.Execute(e);
    }
}
