using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for ShowNegativeMojudiDView.xaml
/// </summary>
public partial class ShowNegativeMojudiDView : UserControl
{
    /// <summary>
    /// Content and behaviour come entirely from the XAML; there is no code-behind logic.
    /// </summary>
    public ShowNegativeMojudiDView()
    {
        InitializeComponent();
    }
}
