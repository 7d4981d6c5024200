/*
 * Hosts the device insurance detail screen, with no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElDeviceInsuranceDView.xaml
    /// </summary>
    public partial class ElDeviceInsuranceDView : UserControl
    {
        public ElDeviceInsuranceDView()
        {
            InitializeComponent();
        }
    }
}
