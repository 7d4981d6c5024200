/*
 * Hosts the failure report list and sizes its grid rows from their content. Measured rows over 30
 * are enlarged by 40 percent, and the rest are set to 35. The new-crash button handler is empty.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Ionic.Zlib;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElFailureReportsView.xaml
    /// </summary>
    public partial class ElFailureReportsView : UserControl
    {
        public ElFailureReportsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing, so clicking the button runs no code-behind logic.
        /// </summary>
        private void btnNewCrash_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            if ((sender as SfDataGrid).GridColumnSizer.GetAutoRowHeight(e.RowIndex,
                      new GridRowSizingOptions(),
                      out double result, false))
            {
                // For example, 35 becomes 49, while 30 or less becomes 35; Handled tells the grid
                // to use this value.
                e.Height = result > 30 ? result + (result * 0.4) : 35;

                e.Handled = true;
            }
        }
    }
}
