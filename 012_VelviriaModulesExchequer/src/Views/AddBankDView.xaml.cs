using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class AddBankDView : UserControl
    {
        public AddBankDView()
        {
            InitializeComponent();
        }
    }
}
