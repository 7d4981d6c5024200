namespace Velviria.Modules.Trade.Main.Views;

public partial class CashierPosSettingsDView : System.Windows.Controls.UserControl
{
    public CashierPosSettingsDView()
    {
        InitializeComponent();
    }
}
