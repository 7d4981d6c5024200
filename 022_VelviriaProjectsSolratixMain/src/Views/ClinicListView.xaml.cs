using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for ClinicListView.xaml
    /// </summary>
    public partial class ClinicListView : UserControl
    {
        public ClinicListView()
        {
            // Only loads the XAML. PermissionChecker lists no rule for this view, so every user
            // can open it.
            InitializeComponent();
        }
    }
}
