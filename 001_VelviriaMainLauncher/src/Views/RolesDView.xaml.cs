using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for RolesDView.xaml
    /// </summary>
    public partial class RolesDView : UserControl
    {
        public RolesDView()
        {
            // Loads the XAML markup; the view needs no other setup here.
            InitializeComponent();
        }
    }
}
