namespace Velviria.Modules.Trade.Main.Views;

public partial class MojudiTedadiView : System.Windows.Controls.UserControl
{
    public MojudiTedadiView()
    {
        InitializeComponent();
    }
}
