using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PermissionGroupsView.xaml
    /// </summary>
    public partial class PermissionGroupsView : UserControl
    {
        public PermissionGroupsView()
        {
            InitializeComponent();
        }
    }
}
