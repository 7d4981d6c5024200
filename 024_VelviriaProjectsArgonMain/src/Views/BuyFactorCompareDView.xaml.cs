using System.Windows.Controls;

namespace Velviria.Projects.Argon.Main.Views
{
    public partial class BuyFactorCompareDView : UserControl
    {
        public BuyFactorCompareDView()
        {
            InitializeComponent();
        }
    }
}
