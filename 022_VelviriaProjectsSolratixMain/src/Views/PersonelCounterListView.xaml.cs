using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Velviria.Projects.Solratix.Data.Dtos;
using Velviria.Projects.Solratix.Main.ViewModels;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Projects.Solratix.Main.Views
{
	/// <summary>
	/// Interaction logic for PersonelCounterListView.xaml
	/// </summary>
	public partial class PersonelCounterListView : UserControl
	{
		readonly PagedListBinder<PersonelCounterDto> list;

		public PersonelCounterListView()
		{
			InitializeComponent();
			var viewModel = DataContext as PersonelCounterListViewModel;
			list = new PagedListBinder<PersonelCounterDto>(pager, viewModel, () => viewModel.GetAllCountersCount(), (skip, take) => viewModel.GetPersonelCounters(skip, take));
		}

		private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

		private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
	}
}
