namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for AddBackOfBuyDView.xaml
/// </summary>
public partial class AddBackOfBuyDView : System.Windows.Controls.UserControl
{
    /// <summary>
    /// The code-behind only loads the XAML and holds no logic.
    /// </summary>
    public AddBackOfBuyDView()
    {
       
        InitializeComponent();
      
    }

    
}
