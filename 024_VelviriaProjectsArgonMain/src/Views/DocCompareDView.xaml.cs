using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class DocCompareDView : UserControl
    {
        public DocCompareDView()
        {
            InitializeComponent();
        }
    }
}
