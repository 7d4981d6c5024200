using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using TaxCollectData.Library.Dto.Content;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Sends sell factors (or, with isBack, their returns) to the tax authority and records the sent
/// invoices as tax factor rows.
/// </summary>
internal class SendFactorsToTaxDViewModel : BindableBase, IDialogAware
{
    private readonly ITaxService taxService;
    private readonly ISellService sellService;
    private readonly IDialogService dialogService;
    private bool isBack;
    private List<TrBackOfSells> backOfSells = [];
    private TaxFactorStatuses status;

    public ObservableCollection<TrSellFactors> Factors { get; set; } = [];

    private string memberId;
    public string MemberId
    {
        get => memberId;
        set => SetProperty(ref memberId, value);
    }

    private bool isBusy;
    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public DelegateCommand SendCommand { get; }

    public SendFactorsToTaxDViewModel(ITaxService taxService, ISellService sellService, IDialogService dialogService)
    {
        this.taxService = taxService;
        this.sellService = sellService;
        this.dialogService = dialogService;
        SendCommand = new DelegateCommand(Send);
    }

    public string Title => "ارسال صورتحساب به سامانه مودیان";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        var factors = parameters.GetValue<List<TrSellFactors>>("factors") ?? [];
        isBack = parameters.ContainsKey("isBack") && parameters.GetValue<bool>("isBack");
        backOfSells = parameters.GetValue<List<TrBackOfSells>>("backOfSells") ?? [];
        status = parameters.ContainsKey("Status") ? parameters.GetValue<TaxFactorStatuses>("Status") : TaxFactorStatuses.New;
        Factors.Clear();
        foreach (var factor in sellService.ExplicitLoadTaxFactors(factors))
            Factors.Add(factor);
    }

    private async void Send()
    {
        if (string.IsNullOrWhiteSpace(MemberId))
        {
            dialogService.ShowMessageDialog("هشدار", "شناسه یکتای حافظه را وارد کنید");
            return;
        }
        var privateKey = TaxKeys.GetPrivateKey();
        if (string.IsNullOrEmpty(privateKey))
        {
            dialogService.ShowMessageDialog("هشدار", "کلید خصوصی سامانه مودیان تعریف نشده است");
            return;
        }
        IsBusy = true;
        try
        {
            var ecoNumber = ConstValues.Settings.FirstOrDefault(a => a.Key == "CompEcoNumber")?.StringValue;
            var invoices = new List<(TrSellFactors Factor, InvoiceDto Invoice)>();
            foreach (var factor in Factors)
            {
                var backOfSell = isBack ? backOfSells.FirstOrDefault(a => a.SellFactorId == factor.Id) : null;
                var input = new InvoiceInput(factor, factor.Customer?.Person?.PersonType ?? PersonTypes.Person, ecoNumber, MemberId.Trim(),
                    isBack ? OldTxType.Back : OldTxType.Add);
                invoices.Add((factor, taxService.GetSellInvoice(input, backOfSell)));
            }

            var taxApi = taxService.GetTaxApi(MemberId.Trim(), privateKey);
            var responses = await taxService.SendInvoices(invoices.Select(a => a.Invoice).ToList(), taxApi);
            if (responses.Count == 0)
            {
                dialogService.ShowMessageDialog("خطا", "ارسال صورتحساب ها ناموفق بود");
                return;
            }

            // The authority answers one packet per invoice, in the order sent.
            var taxFactors = new List<TrTaxFactors>();
            var references = new Dictionary<int, string>();
            for (var i = 0; i < invoices.Count && i < responses.Count; i++)
            {
                var (factor, invoice) = invoices[i];
                var response = responses[i];
                taxFactors.Add(new TrTaxFactors
                {
                    Row = (factor.TaxFactors?.Count ?? 0) + 1,
                    SellFactorId = factor.Id,
                    UserId = ConstValues.User.Id,
                    SendDate = DateTime.Now,
                    ReferenceId = response.ReferenceNumber,
                    UId = response.Uid,
                    Errors = response.ErrorDetail,
                    IsSuccess = string.IsNullOrEmpty(response.ErrorDetail),
                    TaxId = invoice.Header.Taxid,
                    TaxFactorStatus = status
                });
                if (!string.IsNullOrEmpty(response.ReferenceNumber))
                    references[factor.Id] = response.ReferenceNumber;
            }
            await sellService.InsertTaxFactors(taxFactors);

            dialogService.ShowMessageDialog("پیام", "صورتحساب ها با موفقیت ارسال شدند");
            dialogService.ShowDialog("TaxCheckStatusDView", new DialogParameters { { "references", references }, { "taxApi", taxApi } }, r => { });
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }
        catch (Exception ex)
        {
            dialogService.ShowMessageDialog("خطا", ex.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }
}

/// <summary>
/// The tax private key the program keeps base64-encoded in HKCU\SOFTWARE\DaAccSettings, value TaxPK.
/// </summary>
internal static class TaxKeys
{
    public static string GetPrivateKey()
    {
        using var key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\DaAccSettings");
        var encoded = key?.GetValue("TaxPK")?.ToString();
        return string.IsNullOrEmpty(encoded) ? string.Empty : Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
    }
}
