using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SendBackFactorsToTaxDView.xaml
/// </summary>
public partial class SendBackFactorsToTaxDView : UserControl
{
    /// <summary>
    /// Content and behaviour come entirely from the XAML; there is no code-behind logic.
    /// </summary>
    public SendBackFactorsToTaxDView()
    {
        InitializeComponent();
    }
}
