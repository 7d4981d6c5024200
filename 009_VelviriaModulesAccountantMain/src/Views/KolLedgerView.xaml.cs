using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class KolLedgerView : UserControl
{
    public KolLedgerView()
    {
        InitializeComponent();
    }
}
