namespace Velviria.Modules.Trade.Main.Views;

public partial class FactorTransferDView : System.Windows.Controls.UserControl
{
    public FactorTransferDView()
    {
        InitializeComponent();
    }
}
