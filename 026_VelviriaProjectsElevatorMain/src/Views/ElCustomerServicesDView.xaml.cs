/*
 * Hosts the customer services detail screen, with no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElCustomerServicesDView.xaml
    /// </summary>
    public partial class ElCustomerServicesDView : UserControl
    {
        public ElCustomerServicesDView()
        {
            InitializeComponent();
        }
    }
}
