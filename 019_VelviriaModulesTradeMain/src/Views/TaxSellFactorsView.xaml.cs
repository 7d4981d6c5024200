using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class TaxSellFactorsView : UserControl
{
    private readonly PagedListBinder<Velviria.Models.Dtos.SellFactorDto> list;

    public TaxSellFactorsView()
    {
        InitializeComponent();
        var viewModel = DataContext as TaxSellFactorsViewModel;
        list = new PagedListBinder<Velviria.Models.Dtos.SellFactorDto>(pager, viewModel, viewModel.GetFactorsCount, viewModel.GetFactors);
    }

    private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

    private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
}
