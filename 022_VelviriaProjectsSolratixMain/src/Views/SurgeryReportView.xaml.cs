using System.ComponentModel;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Grid;
using Velviria.Projects.Solratix.Main.ViewModels;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for SurgeryReportView.xaml
    /// </summary>
    public partial class SurgeryReportView : UserControl
    {
        private readonly SurgeryReportViewModel viewModel;
        public SurgeryReportView()
        {
            InitializeComponent();
            viewModel = DataContext as SurgeryReportViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The column chooser works on the grid's own column set.
            viewModel.AllColumns = datagrid.Columns;
            viewModel.ActiveColumns = datagrid.Columns;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExportGrid")
                GridExport.Save(datagrid);
            else if (e.PropertyName == "ActiveColumnsChanged")
                datagrid.Columns = viewModel.ActiveColumns;
        }

        private void datagrid_QueryUnBoundRow(object sender, GridUnBoundRowEventsArgs e)
        {
            viewModel.SetSummariesCommand.Execute(e);
        }
    }
}
