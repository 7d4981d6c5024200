using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class MergeDocsDView : UserControl
{
    public MergeDocsDView()
    {
        InitializeComponent();
    }
}
