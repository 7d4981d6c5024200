namespace Velviria.Modules.Trade.Main.Views;

public partial class AnbargardaniListDView : System.Windows.Controls.UserControl
{
    public AnbargardaniListDView()
    {
        InitializeComponent();
    }
}
