using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class ReceiveCompareDView : UserControl
    {
        public ReceiveCompareDView()
        {
            InitializeComponent();
        }
    }
}
