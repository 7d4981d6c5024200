using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos;
using Velviria.Models.Enums;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

// The transfer list of the menu's "WarehouseTransferListView": opens a transfer in WarehouseTransferView
// (under "factor", as that screen reads it) and removes transfers.
class WarehouseTransferListViewModel : ViewModelBase, INavigationAware
{
    private readonly ISellService sellService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private bool isLoaded;
    private WarehouseTransferDto transfer;
    public WarehouseTransferDto Transfer { get => transfer; set => SetProperty(ref transfer, value); }
    public ObservableCollection<WarehouseTransferDto> Transfers { get; set; } = new();
    public DelegateCommand AddTransferCommand { get; set; }
    public DelegateCommand<WarehouseTransferDto> EditTransferCommand { get; set; }
    public DelegateCommand<WarehouseTransferDto> RemoveTransferCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }

    public WarehouseTransferListViewModel(ISellService sellService, IRegionManager regionManager, IDialogService dialogService)
    {
        Title = "لیست انتقال انبار";
        this.sellService = sellService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        AddTransferCommand = new DelegateCommand(() => regionManager.RequestNavigate("ContentRegion", "WarehouseTransferView"));
        EditTransferCommand = new DelegateCommand<WarehouseTransferDto>(EditTransfer);
        RemoveTransferCommand = new DelegateCommand<WarehouseTransferDto>(RemoveTransfer);
        RefreshCommand = new DelegateCommand(async () => await LoadTransfers());
    }

    private void EditTransfer(WarehouseTransferDto obj)
    {
        if (obj == null) return;
        regionManager.RequestNavigate("ContentRegion", "WarehouseTransferView", new NavigationParameters { { "factor", obj.WarehouseTransfer } });
    }

    private void RemoveTransfer(WarehouseTransferDto obj)
    {
        if (obj == null) return;
        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف انتقال {obj.WarehouseTransfer.UId} اطمینان دارید؟", DialogButtons.YesNo, r =>
        {
            if (r.Result != ButtonResult.Yes) return;
            sellService.RemoveWarehouseTransfer(obj.WarehouseTransfer);
            Transfers.Remove(obj);
        });
    }

    private async Task LoadTransfers()
    {
        var list = await sellService.GetAllWarehouseTransfers(new SellFactorFindRequest());
        Transfers.Clear();
        Transfers.AddRange(list);
        isLoaded = true;
    }

    public override bool IsRepeat => false;
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!isLoaded) await LoadTransfers();
    }
}
