using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ArgonSettingView : UserControl
    {
        public ArgonSettingView()
        {
            InitializeComponent();
        }
    }
}
