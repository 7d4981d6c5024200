using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class ReceiveView : UserControl
    {
        public ReceiveView()
        {
            InitializeComponent();
        }
    }
}
