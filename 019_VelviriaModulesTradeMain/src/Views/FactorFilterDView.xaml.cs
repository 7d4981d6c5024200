namespace Velviria.Modules.Trade.Main.Views;

public partial class FactorFilterDView : System.Windows.Controls.UserControl
{
    public FactorFilterDView()
    {
        InitializeComponent();
    }
}
