using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Projects.Solratix.Main.Views
{
	/// <summary>
	/// Interaction logic for PatientListView.xaml
	/// </summary>
	public partial class PatientListView : UserControl
	{
		readonly PagedListBinder<PatientDto> list;

		public PatientListView()
		{
			InitializeComponent();
			var viewModel = DataContext as PatientListViewModel;
			list = new PagedListBinder<PatientDto>(pager, viewModel, () => viewModel.GetAllPatientsCount(), (skip, take) => viewModel.GetPatients(skip, take));
		}

		private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

		private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
	}
}
