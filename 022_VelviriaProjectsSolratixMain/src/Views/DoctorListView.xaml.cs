using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for DoctorListView.xaml
    /// </summary>
    public partial class DoctorListView : UserControl
    {
        public DoctorListView()
        {
            // Only loads the XAML. PermissionChecker lists no rule for this view, so every user
            // can open it.
            InitializeComponent();
        }
    }
}
