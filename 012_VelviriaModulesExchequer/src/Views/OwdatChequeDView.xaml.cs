using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class OwdatChequeDView : UserControl
    {
        public OwdatChequeDView()
        {
            InitializeComponent();
        }
    }
}
