using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Views
{
    public partial class SelectPersonDView : UserControl
    {
        public SelectPersonDView()
        {
            InitializeComponent();
        }
    }
}
