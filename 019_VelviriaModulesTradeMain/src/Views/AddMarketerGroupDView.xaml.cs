namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for AddMarketerGroupDView.xaml
/// </summary>
public partial class AddMarketerGroupDView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddMarketerGroupDView()
    {
        InitializeComponent();
    }
}
