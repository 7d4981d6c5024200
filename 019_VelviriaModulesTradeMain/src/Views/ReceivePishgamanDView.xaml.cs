namespace Velviria.Modules.Trade.Main.Views;

public partial class ReceivePishgamanDView : System.Windows.Controls.UserControl
{
    public ReceivePishgamanDView()
    {
        InitializeComponent();
    }
}
