using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for MessageDView.xaml
    /// </summary>
    public partial class MessageDView : UserControl
    {
        public MessageDView()
        {
            // Loads the XAML markup; the view needs no other setup here.
            InitializeComponent();
        }
    }
}
