namespace Velviria.Modules.Trade.Main.Views;
/// <summary>
/// Interaction logic for AddBuyRequestView.xaml
/// </summary>
public partial class AddBuyRequestView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddBuyRequestView()
    {
        InitializeComponent();
    }
}
