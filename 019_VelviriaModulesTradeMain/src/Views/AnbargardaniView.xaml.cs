namespace Velviria.Modules.Trade.Main.Views;

public partial class AnbargardaniView : System.Windows.Controls.UserControl
{
    public AnbargardaniView()
    {
        InitializeComponent();
    }
}
