using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for TurnConfirmDView.xaml
    /// </summary>
    public partial class TurnConfirmDView : UserControl
    {
        public TurnConfirmDView()
        {
            InitializeComponent();
        }
    }
}
