using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for TurnComingDView.xaml
    /// </summary>
    public partial class TurnComingDView : UserControl
    {
        public TurnComingDView()
        {
            InitializeComponent();
        }
    }
}
