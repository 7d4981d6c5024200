using System.Collections;
using System.ComponentModel;
using Syncfusion.UI.Xaml.Controls.DataPager;

namespace Velviria.Modules.Trade.Main.Views;

// Paged-list code-behind shared by the factor list views: "RefreshFactors" on the view model reloads the
// page count and the first page; PageIndexChanged fetches a page by offset and OnDemandLoading hands it to the pager.
internal class PagedListBinder<T>
{
    private readonly SfDataPager pager;
    private readonly Func<int> getCount;
    private readonly Func<int, int, IEnumerable<T>> getPage;
    private IEnumerable result;

    public PagedListBinder(SfDataPager pager, INotifyPropertyChanged viewModel, Func<int> getCount, Func<int, int, IEnumerable<T>> getPage)
    {
        this.pager = pager;
        this.getCount = getCount;
        this.getPage = getPage;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void LoadInitData()
    {
        var totalCount = getCount();
        pager.PageCount = totalCount > pager.PageSize ? (int)Math.Ceiling((decimal)totalCount / pager.PageSize) : 1;
        pager.PageIndex = 0;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "RefreshFactors")
        {
            LoadInitData();
            var rows = getPage(0, pager.PageSize);
            if (rows != null && rows.Any())
            {
                pager.LoadDynamicItems(0, rows);
                pager.MoveToFirstPage();
            }
            else
                pager.Source = Enumerable.Empty<object>();
        }
    }

    public void OnDemandLoading(OnDemandLoadingEventArgs e)
    {
        if (result != null)
            pager.LoadDynamicItems(e.StartIndex, result);
    }

    public void PageIndexChanged(PageIndexChangedEventArgs e)
    {
        result = getPage(e.NewPageIndex * pager.PageSize, pager.PageSize);
        pager.MoveToPage(e.NewPageIndex);
    }
}
