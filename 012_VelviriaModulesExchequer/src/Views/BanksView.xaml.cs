using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class BanksView : UserControl
    {
        public BanksView()
        {
            InitializeComponent();
        }
    }
}
