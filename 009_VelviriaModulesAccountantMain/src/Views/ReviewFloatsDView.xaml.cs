using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class ReviewFloatsDView : UserControl
{
    public ReviewFloatsDView()
    {
        InitializeComponent();
    }
}
