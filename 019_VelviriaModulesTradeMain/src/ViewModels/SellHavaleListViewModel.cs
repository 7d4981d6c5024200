using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

// The menu's "SellHavaleListView": the sell havales SellHavaleView writes (sell factors left Opened),
// opened again in SellHavaleView (under "factor", as that screen reads it) or removed with their document.
class SellHavaleListViewModel : ViewModelBase, INavigationAware
{
    private readonly ISellService sellService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;
    private bool isLoaded;
    private SellFactorDto sellFactor;
    public SellFactorDto SellFactor { get => sellFactor; set => SetProperty(ref sellFactor, value); }
    public ObservableCollection<SellFactorDto> SellFactors { get; set; } = new();
    public DelegateCommand AddFactorCommand { get; set; }
    public DelegateCommand<SellFactorDto> EditFactorCommand { get; set; }
    public DelegateCommand<SellFactorDto> RemoveFactorCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }

    public SellHavaleListViewModel(ISellService sellService, IRegionManager regionManager, IDialogService dialogService, ISharedAccountService accountService)
    {
        Title = "لیست حواله فروش";
        this.sellService = sellService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        this.accountService = accountService;
        AddFactorCommand = new DelegateCommand(() => regionManager.RequestNavigate("ContentRegion", "SellHavaleView"));
        EditFactorCommand = new DelegateCommand<SellFactorDto>(EditFactor);
        RemoveFactorCommand = new DelegateCommand<SellFactorDto>(RemoveFactor);
        RefreshCommand = new DelegateCommand(async () => await LoadFactors());
    }

    private void EditFactor(SellFactorDto obj)
    {
        if (obj == null) return;
        regionManager.RequestNavigate("ContentRegion", "SellHavaleView", new NavigationParameters { { "factor", obj.SellFactor } });
    }

    private void RemoveFactor(SellFactorDto obj)
    {
        if (obj == null) return;
        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف حواله {obj.SellFactor.UId} اطمینان دارید؟", DialogButtons.YesNo, r =>
        {
            if (r.Result != ButtonResult.Yes) return;
            accountService.RemoveSellDoc(obj.SellFactor);
            sellService.RemoveSellFactor(obj.SellFactor);
            SellFactors.Remove(obj);
        });
    }

    private async Task LoadFactors()
    {
        var factors = await sellService.GetAllSellFactors(new SellFactorFindRequest { Status = SellFactorStatuses.Opened });
        SellFactors.Clear();
        SellFactors.AddRange(factors);
        isLoaded = true;
    }

    public override bool IsRepeat => false;
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded) await LoadFactors();
    }
}
