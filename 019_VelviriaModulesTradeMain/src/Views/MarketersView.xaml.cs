namespace Velviria.Modules.Trade.Main.Views;

public partial class MarketersView : System.Windows.Controls.UserControl
{
    public MarketersView()
    {
        InitializeComponent();
    }
}
