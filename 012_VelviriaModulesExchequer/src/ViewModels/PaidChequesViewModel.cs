/*
 * Manages our own cheques, meaning those with IsOurs set, in two lists: PaidCheques holds status
 * Enteghal and VosuledCheques holds status Vasool. Commands open dialogs or call IExchequerService
 * to move cheques between these stages. Refresh reloads everything from the service and rebuilds
 * both lists. Three of the four dialog paths call it through RefreshCommand afterwards. The lists
 * stay empty until RefreshCommand runs, because neither the constructor nor OnNavigatedTo loads
 * them. The view supplies selections as object collections, which are cast to ChequeDto. Batch
 * actions accept at most five cheques.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Velviria.Modules.Exchequer.Views;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class PaidChequesViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Set from the view's multi-selection. It can be null until the view assigns it, so every
    /// command checks for null first.
    /// </summary>
    public ObservableCollection<object> SelectedPaidCheques { get; set; }
    public ObservableCollection<object> SelectedVosuledCheques { get; set; }
    public DelegateCommand VosulChequesCommand { get; set; }
    public DelegateCommand ReverChequesCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand OwdatChequeCommand { get; set; }
    public DelegateCommand OwdatCommand { get; set; }

    ///پشتیبان از چک های پرداختی
    private List<ChequeDto> allCheques = new();

    /// <summary>
    /// چک های پرداخت شده
    /// </summary>
    public ObservableCollection<ChequeDto> PaidCheques { get; set; } = new();

    /// <summary>
    /// چک هایی که از این مرحله عبور کرده و به مرحله واریز رسیده اند
    /// </summary>
    public ObservableCollection<ChequeDto> VosuledCheques { get; set; } = new();

    private readonly IDialogService dialogService;
    private readonly IExchequerService exService;

    public PaidChequesViewModel(
        IDialogService dialogService,
        IExchequerService exService)
    {
        Title = "مدیریت چک های پرداختی";
        VosulChequesCommand = new DelegateCommand(VosulCheques);
        RefreshCommand = new DelegateCommand(Refresh);
        ReverChequesCommand = new DelegateCommand(RevertCheques);
        OwdatChequeCommand = new DelegateCommand(Owdat);
        OwdatCommand = new DelegateCommand(OwdatList);
        this.dialogService = dialogService;
        this.exService = exService;
    }

    private void OwdatList()
    {
        IDialogParameters dialogParams = new DialogParameters();
        // The query runs over the list that allCheques refers to at this moment. A later Refresh
        // assigns a new list and does not change what the dialog sees.
        dialogParams.Add("cheques", allCheques.Where(a => a.ChequeStatus == Models.Enums.Entities.ChequeStatuses.Owdat));
        dialogService.ShowDialog(nameof(OwdatChequesDView), dialogParams, r =>
        {
            // Refreshes whatever the dialog result is, because removals happen inside the dialog
            // itself.
            RefreshCommand.Execute();
        });
    }

    private void Owdat()
    {
        if (SelectedPaidCheques is null || !SelectedPaidCheques.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ چکی انتخاب نشده است");
            return;
        }

        var selectedCheques = SelectedPaidCheques.Cast<ChequeDto>().ToList();

        // The Owdat action works on exactly one cheque. Selecting zero or several only shows a
        // warning.
        if (selectedCheques.Count > 1)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از یک چک انتخاب شده است");
            return;
        }

        var cheque = selectedCheques.FirstOrDefault();
        if (cheque is null)
            return;

        dialogService.ShowDialog(nameof(OwdatChequeDView), async r =>
        {
            if (r.Result == ButtonResult.OK)
            {
                var date = r.Parameters.GetValue<DateTime>("date");
                // Awaited before the success message, so a failing service call skips both the
                // message and the local removal.
                await exService.OwdatCheque(cheque, date);
                dialogService.ShowMessageDialog("پیغام", "عودت چک با موفقیت انجام شد");
                // Removes the cheque only from PaidCheques instead of calling Refresh. As a
                // result, allCheques still holds the old state, and OwdatList will not include
                // this cheque until the next refresh.
                PaidCheques.Remove(cheque);
            }
        });
    }

    private void RevertCheques()
    {
        if (SelectedVosuledCheques is null || SelectedVosuledCheques.Count is 0)
            return;

        // For example, six selected cheques stop here with a warning, and nothing is sent to the
        // service.
        if (SelectedVosuledCheques.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        dialogService.ShowMessageDialog("هشدار", "آیا از بازگشت این چک ها به وصول نشده اطمینان دارید؟", MessageBoxButton.OKCancel, async r =>
        {
            if (r.Result == ButtonResult.Yes)
            {

                foreach (var item in SelectedVosuledCheques.Cast<ChequeDto>())
                {
                    // Sorting by Row and taking Last picks the highest Row, the same status
                    // OwdatChequesDViewModel picks. Calls are awaited one by one, so a failure
                    // partway leaves the earlier cheques already reverted.
                    await exService.RemoveLatestChequeStatus(item.Cheque.ChequeStatuses.OrderBy(a => a.Row).Last());
                }
                dialogService.ShowMessageDialog("پیغام", "چک ها با موفقیت به مرحله وصول نشده بازگشتند");
                RefreshCommand.Execute();
            }
        });

    }

    private async void Refresh()
    {
        // allCheques is replaced before filtering, so every later use, such as OwdatList, sees
        // only cheques with IsOurs set.
        allCheques = (await exService.GetCheques()).ToList();
        allCheques = allCheques.Where(a => a.Cheque.IsOurs).ToList();
        PaidCheques.Clear();
        VosuledCheques.Clear();
        // Cheques whose ChequeStatuses collection is null are left out of both lists.
        PaidCheques.AddRange(allCheques.Where(a => a.ChequeStatuses is not null && a.ChequeStatus is Models.Enums.Entities.ChequeStatuses.Enteghal));
        VosuledCheques.AddRange(allCheques.Where(a => a.ChequeStatuses is not null && a.ChequeStatus is Models.Enums.Entities.ChequeStatuses.Vasool));
    }

    private void VosulCheques()
    {
        if (SelectedPaidCheques is null || SelectedPaidCheques.Count is 0)
            return;

        if (SelectedPaidCheques.Count > 5)
        {
            dialogService.ShowMessageDialog("هشدار", "بیش از 5 چک را نمی توانید انتخاب کنید");
            return;
        }

        IDialogParameters dialogParams = new DialogParameters();
        // ToList is required because PaidChequesVosulDViewModel reads this key as List<ChequeDto>.
        dialogParams.Add("cheques", SelectedPaidCheques.Cast<ChequeDto>().ToList());
        dialogService.ShowDialog(nameof(PaidChequesVosulDView), dialogParams, r =>
        {
            if (r.Result == ButtonResult.OK)
            {
                RefreshCommand.Execute();
            }
        });
    }

    public override bool IsRepeat => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        // Returning false makes Prism create a new instance for each navigation instead of reusing
        // this one.
        return false;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
