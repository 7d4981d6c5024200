using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Projects.Solratix.Main.Views
{
	/// <summary>
	/// Interaction logic for SurgeryManagerCounterListView.xaml
	/// </summary>
	public partial class SurgeryManagerCounterListView : UserControl
	{
		readonly PagedListBinder<SurgeryCounterDto> list;

		public SurgeryManagerCounterListView()
		{
			InitializeComponent();
			var viewModel = DataContext as SurgeryManagerCounterListViewModel;
			list = new PagedListBinder<SurgeryCounterDto>(pager, viewModel, () => viewModel.GetAllCountersCount(), (skip, take) => viewModel.GetManagerCounters(skip, take));
		}

		private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

		private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
	}
}
