namespace Velviria.Modules.Trade.Main.Views;

public partial class MojudiRialiView : System.Windows.Controls.UserControl
{
    public MojudiRialiView()
    {
        InitializeComponent();
    }
}
