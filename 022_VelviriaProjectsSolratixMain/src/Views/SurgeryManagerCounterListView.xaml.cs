using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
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
		SurgeryManagerCounterListViewModel viewModel;
		/// <summary>
		/// Holds the page last fetched in PageIndexChanged; OnDemandLoading hands this cached page
		/// to the pager.
		/// </summary>
		IEnumerable<SurgeryCounterDto> result;

		public SurgeryManagerCounterListView()
		{
			InitializeComponent();
			viewModel = DataContext as SurgeryManagerCounterListViewModel;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;
		}
		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{

			if (e.PropertyName == "RefreshFactors")
			{
				LoadInitData();
				result = viewModel.GetManagerCounters(0, pager.PageSize);

				if (result != null && result.Any())
				{
					pager.LoadDynamicItems(0, result);
					pager.MoveToFirstPage();

				}
				else
				{
					try
					{
						pager.LoadDynamicItems(0, Enumerable.Empty<SurgeryCounterDto>());
						pager.MoveToFirstPage();
					}
					catch { }
				}

			}
		}

		private void LoadInitData()
		{
			// Page count is rounded up: 45 counters at 20 per page give 3 pages; 20 or fewer,
			// including none, give 1.
			var count = viewModel.GetAllCountersCount();
			if (count > pager.PageSize)
			{
				decimal result = Math.Ceiling((decimal)count / (decimal)pager.PageSize);
				pager.PageCount = (int)result;
			}
			else
				pager.PageCount = 1;

			pager.PageIndex = 0;
		}
		private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
		{
			if (result != null)
			{
				this.pager.LoadDynamicItems(e.StartIndex, result);
			}
			else
				this.pager.LoadDynamicItems(e.StartIndex, Enumerable.Empty<SurgeryCounterDto>());
		}

		private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
		{
			// Fetches the new page's rows by offset, so page 2 at size 20 starts at row 40.
			result = viewModel.GetManagerCounters(e.NewPageIndex * pager.PageSize, pager.PageSize);
			pager.MoveToPage(e.NewPageIndex);
		}
	}
}
