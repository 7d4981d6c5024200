using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for ShowBackOfSellsListDView.xaml
/// </summary>
public partial class ShowBackOfSellsListDView : UserControl
{
    /// <summary>
    /// Content and behaviour come entirely from the XAML; there is no code-behind logic.
    /// </summary>
    public ShowBackOfSellsListDView()
    {
        InitializeComponent();
    }
}
