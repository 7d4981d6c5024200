/*
 * Hosts the customer group detail screen, with no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElCustomerGroupDView.xaml
    /// </summary>
    public partial class ElCustomerGroupDView : UserControl
    {
        public ElCustomerGroupDView()
        {
            InitializeComponent();
        }
    }
}
