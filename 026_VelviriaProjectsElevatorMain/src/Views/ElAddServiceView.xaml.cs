/*
 * Hosts the add-service screen and sizes each data grid row from its content. When the grid can
 * measure a row, rows measured above 30 are enlarged by 40 percent, and shorter rows get a fixed
 * 40.
 */
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Projects.Elevator.Main.ViewModels;
using Ionic.Zlib;
using Syncfusion.UI.Xaml.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Projects.Elevator.Main.Views
{
    /// <summary>
    /// Interaction logic for ElAddServiceView.xaml
    /// </summary>
    public partial class ElAddServiceView : UserControl
    {
        public ElAddServiceView()
        {
            InitializeComponent();
        }

        private void Datagrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            if ((sender as SfDataGrid).GridColumnSizer.GetAutoRowHeight(e.RowIndex,
                      new GridRowSizingOptions(),
                      out double result, false))
            {
                // For example, a measured 50 becomes 50 + 20 = 70, while a measured 25 becomes 40;
                // setting Handled makes the grid use this height instead of its default.
                e.Height = result > 30 ? result + (result * 0.4) : 40;

                e.Handled = true;
            }
        }
    }
}
