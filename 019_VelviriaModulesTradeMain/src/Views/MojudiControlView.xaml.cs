namespace Velviria.Modules.Trade.Main.Views;

public partial class MojudiControlView : System.Windows.Controls.UserControl
{
    public MojudiControlView()
    {
        InitializeComponent();
    }
}
