using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
/// Sends service factors to the tax authority and records the sent invoices as service tax rows.
/// </summary>
internal class SendServiceToTaxDViewModel : BindableBase, IDialogAware
{
    private readonly ITaxService taxService;
    private readonly ISellService sellService;
    private readonly IDialogService dialogService;

    public ObservableCollection<TrServiceFactors> Factors { get; set; } = [];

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

    public SendServiceToTaxDViewModel(ITaxService taxService, ISellService sellService, IDialogService dialogService)
    {
        this.taxService = taxService;
        this.sellService = sellService;
        this.dialogService = dialogService;
        SendCommand = new DelegateCommand(Send);
    }

    public string Title => "ارسال صورتحساب خدمات به سامانه مودیان";
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        var factors = parameters.GetValue<List<TrServiceFactors>>("factors") ?? [];
        Factors.Clear();
        foreach (var factor in sellService.ExplicitLoadTaxServiceFactors(factors))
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
            var invoices = Factors.Select(factor => (Factor: factor, Invoice: taxService.GetServiceInvoice(new ServiceInvoiceInput(factor,
                !string.IsNullOrEmpty(factor.Customer?.Person?.EcoCode), ecoNumber, MemberId.Trim(), OldTxType.Add)))).ToList();

            var taxApi = taxService.GetTaxApi(MemberId.Trim(), privateKey);
            var responses = await taxService.SendInvoices(invoices.Select(a => a.Invoice).ToList(), taxApi);
            if (responses.Count == 0)
            {
                dialogService.ShowMessageDialog("خطا", "ارسال صورتحساب ها ناموفق بود");
                return;
            }

            // The authority answers one packet per invoice, in the order sent.
            var taxFactors = new List<TrTaxServiceFactors>();
            var references = new Dictionary<int, string>();
            for (var i = 0; i < invoices.Count && i < responses.Count; i++)
            {
                var (factor, invoice) = invoices[i];
                var response = responses[i];
                taxFactors.Add(new TrTaxServiceFactors
                {
                    ServiceFactorId = factor.Id,
                    UserId = ConstValues.User.Id,
                    SendDate = DateTime.Now,
                    RefrenceId = response.ReferenceNumber,
                    UId = response.Uid,
                    Errors = response.ErrorDetail,
                    IsSuccess = string.IsNullOrEmpty(response.ErrorDetail),
                    TaxId = invoice.Header.Taxid,
                    TaxFactorStatus = TaxFactorStatuses.New
                });
                if (!string.IsNullOrEmpty(response.ReferenceNumber))
                    references[factor.Id] = response.ReferenceNumber;
            }
            await sellService.InsertServiceTaxFactors(taxFactors);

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
