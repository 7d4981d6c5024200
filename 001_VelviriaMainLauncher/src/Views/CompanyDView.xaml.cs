using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for CompanyDView.xaml
    /// </summary>
    public partial class CompanyDView : UserControl
    {
        public CompanyDView()
        {
            // Loads the XAML markup; the view needs no other setup here.
            InitializeComponent();
        }
    }
}
