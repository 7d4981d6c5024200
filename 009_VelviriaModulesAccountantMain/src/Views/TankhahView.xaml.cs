using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class TankhahView : UserControl
{
    public TankhahView()
    {
        InitializeComponent();
    }
}
