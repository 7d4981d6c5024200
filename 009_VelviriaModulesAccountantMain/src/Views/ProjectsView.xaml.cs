using System.Windows.Controls;

namespace Velviria.Modules.Accountant.Main.Views;

public partial class ProjectsView : UserControl
{
    public ProjectsView()
    {
        InitializeComponent();
    }
}
