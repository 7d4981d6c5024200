namespace Velviria.Modules.Trade.Main.Views;

public partial class CashierFactorListDView : System.Windows.Controls.UserControl
{
    public CashierFactorListDView()
    {
        InitializeComponent();
    }
}
