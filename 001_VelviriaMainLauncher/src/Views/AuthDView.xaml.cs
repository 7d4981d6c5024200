using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for AuthDView.xaml
    /// </summary>
    public partial class AuthDView : UserControl
    {
        public AuthDView()
        {
            // Loads the XAML markup; the view needs no other setup here.
            InitializeComponent();
        }
    }
}
