/*
 * Loads the sell factors that need approval each time the view is navigated to, and lets the user
 * approve a selection of them in one batch. ApproveWarehouse uses isBusy to block overlapping
 * runs. It sets the selected items to Approved, sends them through sellService.UpdateFactors, and
 * on success removes them from Factors, so the list keeps showing only factors that are still
 * pending. SelectedFactors is bound as object and cast to SellFactorDto when approval runs.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class SubmitWarehouseFactorsViewModel : ViewModelBase, INavigationAware
{
    private readonly ISellService sellService;
    private readonly IDialogService dIalogService;
    public DelegateCommand ApproveWarehouseCommand { get; set; }
    /// <summary>
    /// Items are cast to SellFactorDto in ApproveWarehouse, so this collection is expected to hold
    /// SellFactorDto instances.
    /// </summary>
    public ObservableCollection<object> SelectedFactors { get; set; } = [];
    public ObservableCollection<SellFactorDto> Factors { get; set; } = [];

    public SubmitWarehouseFactorsViewModel(ISellService sellService, IDialogService dIalogService)
    {
        this.sellService = sellService;
        this.dIalogService = dIalogService;
        Title = "فروش اینترنتی";
        ApproveWarehouseCommand = new DelegateCommand(ApproveWarehouse);
    }

    /// <summary>
    /// This is a plain field, not a bound property. The async void command can be invoked again
    /// while UpdateFactors is awaited, and this flag turns the second call into a warning instead
    /// of a second save.
    /// </summary>
    private bool isBusy;

    /// <summary>
    /// Runs as async void, so an exception from UpdateFactors is caught here to clear isBusy and
    /// keep later approvals possible.
    /// </summary>
    private async void ApproveWarehouse()
    {
        if(isBusy)
        {
            dIalogService.ShowMessageDialog("هشدار", "در حال انجام عملیات. لطفا کمی صبر کنید");
            return;
        }

        isBusy = true;
        // An empty selection resets the flag before returning, so the user can try again.
        if(SelectedFactors.Count <= 0)
        {
            dIalogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
            isBusy = false;
            return;
        }
        var selectedItems = SelectedFactors.Cast<SellFactorDto>().ToList();
        // Statuses are changed on the shown items before saving, and put back if the save fails.
        var previousStatuses = selectedItems.Select(a => a.SellFactor.Status).ToList();
        selectedItems.ForEach(a => a.SellFactor.Status = SellFactorStatuses.Approved);
        try
        {
            await sellService.UpdateFactors(selectedItems);
        }
        catch(Exception ex)
        {
            // Restoring by index relies on previousStatuses having been built from this same list
            // in the same order.
            for(var i = 0; i < selectedItems.Count; i++)
                selectedItems[i].SellFactor.Status = previousStatuses[i];
            dIalogService.ShowMessageDialog("هشدار", ex.Message);
            isBusy = false;
            return;
        }
        dIalogService.ShowMessageDialog("پیغام", "عملیات با موفقیت انجام شد");
        // Remove matches by equality, so only selected items that are also in Factors disappear;
        // other items are ignored.
        selectedItems.ForEach(a => Factors.Remove(a));
        isBusy = false;
    }

    public override bool IsRepeat => false;
    /// <summary>
    /// Returning true lets Prism reuse this instance when navigating back, so OnNavigatedTo reloads
    /// it.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {

    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Clearing first keeps repeated navigations from duplicating rows; only NeedApproved
        // factors are requested.
        Factors.Clear();
        var factors = await sellService.GetAllSellFactors(new SellFactorFindRequest { Status = SellFactorStatuses.NeedApproved });
        Factors.AddRange(factors);
    }
}
