using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Libs.Core.Helpers
{
	// Paged-list code-behind shared by the modules' list views: "RefreshFactors" on the view model reloads the
	// page count and the first page; PageIndexChanged fetches a page by offset and OnDemandLoading
	// hands that cached page to the pager.
	public class PagedListBinder<T>
	{
		readonly SfDataPager pager;
		readonly Func<int> getCount;
		readonly Func<int, int, IEnumerable<T>> getPage;
		IEnumerable<T> result;

		public PagedListBinder(SfDataPager pager, INotifyPropertyChanged viewModel, Func<int> getCount, Func<int, int, IEnumerable<T>> getPage)
		{
			this.pager = pager;
			this.getCount = getCount;
			this.getPage = getPage;
			viewModel.PropertyChanged += ViewModel_PropertyChanged;
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "RefreshFactors")
			{
				LoadInitData();
				result = getPage(0, pager.PageSize);

				if (result != null && result.Any())
				{
					pager.LoadDynamicItems(0, result);
					pager.MoveToFirstPage();
				}
				else
				{
					try
					{
						pager.LoadDynamicItems(0, Enumerable.Empty<T>());
						pager.MoveToFirstPage();
					}
					catch { }
				}
			}
		}

		private void LoadInitData()
		{
			// Page count is rounded up: 45 rows at 20 per page give 3 pages; 20 or fewer, including none, give 1.
			var count = getCount();
			if (count > pager.PageSize)
				pager.PageCount = (int)Math.Ceiling((decimal)count / (decimal)pager.PageSize);
			else
				pager.PageCount = 1;

			pager.PageIndex = 0;
		}

		public void OnDemandLoading(OnDemandLoadingEventArgs e)
		{
			if (result != null)
				pager.LoadDynamicItems(e.StartIndex, result);
			else
				pager.LoadDynamicItems(e.StartIndex, Enumerable.Empty<T>());
		}

		public void PageIndexChanged(PageIndexChangedEventArgs e)
		{
			// Fetches the new page's rows by offset, so page 2 at size 20 starts at row 40.
			result = getPage(e.NewPageIndex * pager.PageSize, pager.PageSize);
			pager.MoveToPage(e.NewPageIndex);
		}
	}
}
