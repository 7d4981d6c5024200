using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class BackOfSellListView : UserControl
{
    private readonly PagedListBinder<BackOfSellDto> list;

    public BackOfSellListView()
    {
        InitializeComponent();
        var viewModel = DataContext as BackOfSellListViewModel;
        list = new PagedListBinder<BackOfSellDto>(pager, viewModel, () => viewModel.GetSellFactorsCount(), (skip, take) => viewModel.GetSellFactors(skip, take));
    }

    private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

    private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
}
