using System.ComponentModel;
using System.Windows.Controls;
using Velviria.Projects.Solratix.Main.ViewModels;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for DoctorSurgeryReportView.xaml
    /// </summary>
    public partial class DoctorSurgeryReportView : UserControl
    {
        private readonly DoctorSurgeryReportViewModel viewModel;
        public DoctorSurgeryReportView()
        {
            InitializeComponent();
            viewModel = DataContext as DoctorSurgeryReportViewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ExportGrid")
                GridExport.Save(datagrid);
        }
    }
}
