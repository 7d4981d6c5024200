using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElServicemenDView.xaml
    /// </summary>
    public partial class ElServicemenDView : UserControl
    {
        public ElServicemenDView()
        {
            // Loads the XAML, which holds only an empty Grid.
            InitializeComponent();
        }
    }
}
