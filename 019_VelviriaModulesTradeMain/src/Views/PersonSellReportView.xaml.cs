using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class PersonSellReportView : System.Windows.Controls.UserControl
{
    public PersonSellReportView()
    {
        InitializeComponent();
        // The drill-down commands take the chart's selection arguments.
        var viewModel = DataContext as PersonSellReportViewModel;
        dateChart.SelectionChanged += (s, e) => viewModel.DateReportSelectedCommand.Execute(e);
        catChart.SelectionChanged += (s, e) => viewModel.ParentCatSelectedCommand.Execute(e);
        childCatChart.SelectionChanged += (s, e) => viewModel.ChildCatSelectedCommand.Execute(e);
    }
}
