using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    // The login dialog (LoginDViewModel): user, password and fiscal year.
    public partial class LoginDView : UserControl
    {
        public LoginDView()
        {
            InitializeComponent();
        }
    }
}
