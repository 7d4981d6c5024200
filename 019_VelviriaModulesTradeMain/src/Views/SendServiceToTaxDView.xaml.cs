using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SendServiceToTaxDView.xaml
/// </summary>
public partial class SendServiceToTaxDView : UserControl
{
    /// <summary>
    /// Content and behaviour come entirely from the XAML; there is no code-behind logic.
    /// </summary>
    public SendServiceToTaxDView()
    {
        InitializeComponent();
    }
}
