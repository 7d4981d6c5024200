using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for ShowBackListDView.xaml
/// </summary>
public partial class ShowBackListDView : UserControl
{
    /// <summary>
    /// Content and behaviour come entirely from the XAML; there is no code-behind logic.
    /// </summary>
    public ShowBackListDView()
    {
        InitializeComponent();
    }
}
