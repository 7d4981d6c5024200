/*
 * Hosts the customer management detail screen, with no logic beyond loading its markup.
 */
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElManageCustomerDView.xaml
    /// </summary>
    public partial class ElManageCustomerDView : UserControl
    {
        public ElManageCustomerDView()
        {
            InitializeComponent();
        }
    }
}
