/*
 * A dialog that marks a batch of cheques as Vasool. It receives them under "cheques". On submit,
 * TransferDate is parsed as a Persian date, one ExChequeStatuses record is built per cheque, and
 * each record goes to IExchequerService.AddChequeStatus in turn. When all succeed, it shows a
 * message and closes with OK, which tells PaidChequesViewModel to refresh. A date that fails to
 * parse keeps the dialog open.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Exchequer.Data.Models.Dtos;
using Velviria.Modules.Exchequer.Data.Service.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velviria.Modules.Exchequer.ViewModels;

internal class PaidChequesVosulDViewModel : BindableBase, IDialogAware
{
    /// <summary>
    /// A plain auto-property, so setting it from code raises no change notification for the view.
    /// </summary>
    public string TransferDate { get; set; } = DateTime.Now.ToShortDateString();

    public string? Desc { get; set; }

    public ObservableCollection<ChequeDto> Cheques { get; set; } = new ObservableCollection<ChequeDto>();

    public DelegateCommand SubmitCommand { get; set; }

    private readonly IDialogService dialogService;
    private readonly IExchequerService exService;

    public PaidChequesVosulDViewModel(IDialogService dialogService, IExchequerService exService)
    {
        SubmitCommand = new DelegateCommand(Submit);
        this.dialogService=dialogService;
        this.exService=exService;
    }

    private async void Submit()
    {
        DateTime date;
        try
        {
            date = PersianDateTime.Parse(TransferDate).ToDateTime();
        }
        catch (Exception) 
        {
            // Any exception while parsing produces this same warning, whatever the input was.
            dialogService.ShowMessageDialog("هشدار", "تاریخ انتخاب نشده است");
            return;
        }

        // Each record takes its AccountId from the cheque's bank account, uses the fixed Row 2 and
        // the current user from ConstValues, and shares Desc across the batch.
        var factorsToAdd = Cheques.Select(a => new ExChequeStatuses
        {
            AccountId = a.Cheque.Bank.BankAccountId,
            ChequeId = a.Cheque.Id,
            Date = date,
            Desc = Desc,
            ChequeStatus = ChequeStatuses.Vasool,
            Row = 2,
            UserId = ConstValues.User.Id,
            Cheque = a.Cheque
        }).ToList();

        foreach (var item in factorsToAdd)
        {
            // The account of the cheque's first existing status is passed along with the new
            // record's account, and First throws if the cheque has no statuses. The records are
            // added one at a time, so if one fails, the earlier ones stay saved and the dialog
            // remains open.
            await exService.AddChequeStatus(item, item.Cheque.ChequeStatuses.First().AccountId, item.AccountId, default, default, false);
        }

        dialogService.ShowMessageDialog("پیغام", "وصول چک ها با موفقیت انجام شد");
        RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
    }

    public string Title => "وصول چک های پرداختی";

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
        // The value must be exactly a List<ChequeDto>, as PaidChequesViewModel.VosulCheques
        // supplies it.
        Cheques.AddRange(parameters.GetValue<List<ChequeDto>>("cheques"));
    }
}
