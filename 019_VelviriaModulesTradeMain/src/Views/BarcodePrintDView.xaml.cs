namespace Velviria.Modules.Trade.Main.Views;

public partial class BarcodePrintDView : System.Windows.Controls.UserControl
{
    public BarcodePrintDView()
    {
        InitializeComponent();
    }
}
