/*
 * Hosts the service item detail screen, with no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElServiceItemDetailsView.xaml
    /// </summary>
    public partial class ElServiceItemDetailsView : UserControl
    {
        public ElServiceItemDetailsView()
        {
            InitializeComponent();
        }
    }
}
