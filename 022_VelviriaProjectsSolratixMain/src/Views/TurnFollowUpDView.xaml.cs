using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for TurnFollowUpDView.xaml
    /// </summary>
    public partial class TurnFollowUpDView : UserControl
    {
        public TurnFollowUpDView()
        {
            InitializeComponent();
        }
    }
}
