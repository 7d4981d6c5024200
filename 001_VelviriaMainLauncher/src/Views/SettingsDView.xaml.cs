using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    /// <summary>
    /// Interaction logic for SettingsDView.xaml
    /// </summary>
    public partial class SettingsDView : UserControl
    {

        public SettingsDView()
        {
            // The persons and accounts drop-downs exist only after this call.
            InitializeComponent();
        }

    }
}
