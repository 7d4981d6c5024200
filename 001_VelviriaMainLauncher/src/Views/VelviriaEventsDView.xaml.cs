using System.Windows.Controls;

namespace Velviria.Main.Launcher.Views
{
    // The events dialog the shell opens by name (VelviriaEventsDViewModel).
    public partial class VelviriaEventsDView : UserControl
    {
        public VelviriaEventsDView()
        {
            InitializeComponent();
        }
    }
}
