namespace Velviria.Modules.Trade.Main.Views;

public partial class FPMojudiView : System.Windows.Controls.UserControl
{
    public FPMojudiView()
    {
        InitializeComponent();
    }
}
