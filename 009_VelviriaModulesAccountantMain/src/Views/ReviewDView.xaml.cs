using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class ReviewDView : UserControl
{
    public ReviewDView()
    {
        InitializeComponent();
    }
}
