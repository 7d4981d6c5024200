using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class SellFactorCompareDView : UserControl
    {
        public SellFactorCompareDView()
        {
            InitializeComponent();
        }
    }
}
