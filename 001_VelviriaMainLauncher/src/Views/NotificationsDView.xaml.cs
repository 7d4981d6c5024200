using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for NotificationsDView.xaml
    /// </summary>
    public partial class NotificationsDView : UserControl
    {
        public NotificationsDView()
        {
            // Loads the XAML markup, which also sets the uc element name.
            InitializeComponent();
        }
    }
}
