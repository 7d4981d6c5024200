using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class ManageChequeDView : UserControl
    {
        public ManageChequeDView()
        {
            InitializeComponent();
        }
    }
}
