/*
 * Hosts the contract list screen; its row-height handler is empty, so rows keep the grid's default
 * height.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElContractListView.xaml
    /// </summary>
    public partial class ElContractListView : UserControl
    {
        public ElContractListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handled is never set here, so the grid falls back to its standard row height.
        /// </summary>
        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
        }
    }
}
