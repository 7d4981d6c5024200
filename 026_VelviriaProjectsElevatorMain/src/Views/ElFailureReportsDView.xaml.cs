/*
 * Hosts the failure report detail screen and sizes grid rows from their content. The grid raising
 * the event is measured for that row. When a height comes back, rows taller than 30 grow by 40
 * percent; shorter ones are set to 35.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Projects.Elevator.Main.ViewModels;
using Ionic.Zlib;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElFailureReportsDView.xaml
    /// </summary>
    public partial class ElFailureReportsDView : UserControl
    {
        public ElFailureReportsDView()
        {
            InitializeComponent();
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            if ((sender as SfDataGrid).GridColumnSizer.GetAutoRowHeight(e.RowIndex,
                      new GridRowSizingOptions(),
                      out double result, false))
            {
                // For example, a measured 60 becomes 84 and a measured 20 becomes 35; if no height
                // is measured, the grid keeps its own.
                e.Height = result > 30 ? result + (result * 0.4) : 35;

                e.Handled = true;
            }
        }
    }
}
