using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class SelectCodingView : UserControl
{
    public SelectCodingView()
    {
        InitializeComponent();
    }
}
