using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SellPrintTypeDView.xaml
/// </summary>
public partial class SellPrintTypeDView : UserControl
{
    /// <summary>
    /// Content and behaviour come entirely from the XAML; there is no code-behind logic.
    /// </summary>
    public SellPrintTypeDView()
    {
        InitializeComponent();
    }
}
