using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class LedgerView : UserControl
{
    public LedgerView()
    {
        InitializeComponent();
    }
}
