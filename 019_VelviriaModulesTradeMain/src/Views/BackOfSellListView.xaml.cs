using System.ComponentModel;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class BackOfSellListView : UserControl
{
    private readonly BackOfSellListViewModel viewModel;
    private System.Collections.IEnumerable result;

    public BackOfSellListView()
    {
        InitializeComponent();
        viewModel = DataContext as BackOfSellListViewModel;
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    private void LoadInitData()
    {
        var totalCount = viewModel.GetSellFactorsCount();
        pager.PageCount = totalCount > pager.PageSize ? (int)Math.Ceiling((decimal)totalCount / pager.PageSize) : 1;
        pager.PageIndex = 0;
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "RefreshFactors")
        {
            LoadInitData();
            var rows = viewModel.GetSellFactors(0, pager.PageSize);
            if (rows != null && rows.Any())
            {
                pager.LoadDynamicItems(0, rows);
                pager.MoveToFirstPage();
            }
            else
                pager.Source = Enumerable.Empty<object>();
        }
    }

    private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e)
    {
        if (result != null)
            pager.LoadDynamicItems(e.StartIndex, result);
    }

    private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e)
    {
        result = viewModel.GetSellFactors(e.NewPageIndex * pager.PageSize, pager.PageSize);
        pager.MoveToPage(e.NewPageIndex);
    }
}
