/*
 * Shows a dialog listing the cheques that the opener passes in under "cheques". The user can
 * confirm removing the latest status of one cheque. The list is filled once in OnDialogOpened.
 * After the service removes the status, the cheque is also dropped from the bound collection.
 * PaidChequesViewModel.OwdatList opens this dialog with its Owdat cheques and refreshes itself
 * when the dialog closes, whatever the result.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class OwdatChequesDViewModel : BindableBase, IDialogAware
{
    private ChequeDto? vosulCheque;

    public ChequeDto? VosulCheque
    {
        get { return vosulCheque; }
        set { SetProperty(ref vosulCheque, value); }
    }

    private readonly IExchequerService exchequerService;
    private readonly IDialogService dialogService;


    public ObservableCollection<ChequeDto> VosulCheques { get; set; } = new ObservableCollection<ChequeDto>();
    private bool isVosul;

    public DelegateCommand<ChequeDto> RemoveChequeStatusCommand { get; set; }

    /// <summary>
    /// Holds the sequence exactly as passed. From OwdatList this is a deferred Where query over
    /// that view model's list, so enumerating it runs the filter.
    /// </summary>
    private IEnumerable<ChequeDto> allCheques;

    public OwdatChequesDViewModel(IExchequerService exchequerService, IDialogService dialogService)
    {
        RemoveChequeStatusCommand = new DelegateCommand<ChequeDto>(RemoveChequeStatus);
        this.exchequerService = exchequerService;
        this.dialogService = dialogService;
    }

    private void RemoveChequeStatus(ChequeDto obj)
    {
        // A null command parameter, such as an empty row, does nothing.
        if (obj is null)
            return;

        dialogService.ShowMessageDialog("هشدار", "آیا از بازگشت این چک وصول شده به لیست چک های تعیین تکلیف نشده اطمینان دارید؟", MessageBoxButton.OKCancel, async r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                // Sorting by Row descending and taking First picks the status with the highest Row
                // as the latest one. First throws if the cheque has no statuses.
                await exchequerService.RemoveLatestChequeStatus(obj.Cheque.ChequeStatuses.OrderByDescending(a => a.Row).First());
                // The cheque leaves the bound list only after the awaited removal finishes, so a
                // failed call keeps it visible.
                VosulCheques.Remove(obj);
            }

        });
    }

    public string Title => "چک های عودت شده";

    public event Action<IDialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // The key must match the one the opener uses, and the value must be an
        // IEnumerable<ChequeDto>.
        allCheques = parameters.GetValue<IEnumerable<ChequeDto>>("cheques");
        VosulCheques.AddRange(allCheques);
    }
}
