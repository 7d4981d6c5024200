namespace Velviria.Modules.Trade.Main.Views;
/// <summary>
/// Interaction logic for AddPreOrderView.xaml
/// </summary>
public partial class AddPreOrderView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddPreOrderView()
    {
        InitializeComponent();
    }
}
