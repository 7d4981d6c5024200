using Velviria.Libs.Core.Helpers;
using System.Windows.Controls;
using Syncfusion.UI.Xaml.Controls.DataPager;
using Velviria.Modules.Trade.Main.ViewModels;

namespace Velviria.Modules.Trade.Main.Views;

public partial class TaxServiceFactorsView : UserControl
{
    private readonly PagedListBinder<Velviria.Modules.Trade.Data.Models.Dto.ServiceFactorDto> list;

    public TaxServiceFactorsView()
    {
        InitializeComponent();
        var viewModel = DataContext as TaxServiceFactorsViewModel;
        list = new PagedListBinder<Velviria.Modules.Trade.Data.Models.Dto.ServiceFactorDto>(pager, viewModel, viewModel.GetFactorsCount, viewModel.GetFactors);
    }

    private void pager_OnDemandLoading(object sender, OnDemandLoadingEventArgs e) => list.OnDemandLoading(e);

    private void pager_PageIndexChanged(object sender, PageIndexChangedEventArgs e) => list.PageIndexChanged(e);
}
