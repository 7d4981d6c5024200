namespace Velviria.Modules.Trade.Main.Views;

public partial class UnitsView : System.Windows.Controls.UserControl
{
    public UnitsView()
    {
        InitializeComponent();
    }
}
