using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class NormalCashView : System.Windows.Controls.UserControl
{
    public NormalCashView()
    {
        InitializeComponent();
        // An edited cell refreshes its row through the view model.
        datagrid.CurrentCellEndEdit += (s, e) => ((NormalCashViewModel)DataContext).RowEditedCommand.Execute(e);
    }
}
