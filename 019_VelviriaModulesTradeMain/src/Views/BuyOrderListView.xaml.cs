using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class BuyOrderListView : UserControl
{
    private readonly PagedListBinder<BuyFactorDto> list;

    public BuyOrderListView()
    {
        InitializeComponent();
        var viewModel = DataContext as BuyOrderListViewModel;
        list = new PagedListBinder<BuyFactorDto>(pager, viewModel, () => viewModel.GetBuyFactorsCount(), (skip, take) => viewModel.GetBuyFactors(skip, take));
    }

    private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

    private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
}
