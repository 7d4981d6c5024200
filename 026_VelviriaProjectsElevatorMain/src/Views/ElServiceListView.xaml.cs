using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElServiceListView.xaml
    /// </summary>
    public partial class ElServiceListView : UserControl
    {
        public ElServiceListView()
        {
            // Only loads the XAML; the code-behind holds nothing else.
            InitializeComponent();
        }
    }
}
