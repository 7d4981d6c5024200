/*
 * Hosts the sell order screen and takes keyboard focus once it is loaded, so key input reaches it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SellOrderView.xaml
/// </summary>
public partial class SellOrderView : UserControl
{
    public SellOrderView()
    {
        InitializeComponent();
        Focusable = true;
        this.Loaded += (_, _) => Keyboard.Focus(this);
    }
}
