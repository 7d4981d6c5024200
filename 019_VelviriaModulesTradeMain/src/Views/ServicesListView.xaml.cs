using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for ServicesListView.xaml
/// </summary>
public partial class ServicesListView : UserControl
{
    /// <summary>
    /// Only the datagrid is declared; no code-behind behaviour.
    /// </summary>
    public ServicesListView()
    {
        InitializeComponent();
    }
}
