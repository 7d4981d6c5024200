using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class AddReceiveDView : UserControl
    {
        public AddReceiveDView()
        {
            InitializeComponent();
        }
    }
}
