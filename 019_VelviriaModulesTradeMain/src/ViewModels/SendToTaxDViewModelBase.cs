using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using TaxCollectData.Library.Dto.Content;
using TaxCollectData.Library.Dto.Transfer;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// Shared dialog plumbing for sending factors to the tax authority: loads the factors passed as
/// "factors", validates the member id and private key, sends one invoice per factor, records one
/// tax row per response and opens the status-check dialog with the reference numbers.
/// </summary>
internal abstract class SendToTaxDViewModelBase<TFactor, TTaxFactor> : BindableBase, IDialogAware
{
    protected readonly ITaxService taxService;
    protected readonly ISellService sellService;
    protected readonly IDialogService dialogService;

    public ObservableCollection<TFactor> Factors { get; set; } = [];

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

    protected SendToTaxDViewModelBase(ITaxService taxService, ISellService sellService, IDialogService dialogService)
    {
        this.taxService = taxService;
        this.sellService = sellService;
        this.dialogService = dialogService;
        SendCommand = new DelegateCommand(Send);
    }

    public abstract string Title { get; }
    public event Action<IDialogResult> RequestClose;
    public bool CanCloseDialog() => true;
    public void OnDialogClosed() { }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        var factors = parameters.GetValue<List<TFactor>>("factors") ?? [];
        ReadParameters(parameters);
        Factors.Clear();
        foreach (var factor in LoadFactors(factors))
            Factors.Add(factor);
    }

    /// <summary>Reads any extra dialog parameters besides "factors".</summary>
    protected virtual void ReadParameters(IDialogParameters parameters) { }

    protected abstract List<TFactor> LoadFactors(List<TFactor> factors);
    protected abstract InvoiceDto BuildInvoice(TFactor factor, string ecoNumber, string memberId);
    protected abstract int GetFactorId(TFactor factor);
    protected abstract TTaxFactor CreateTaxFactor(TFactor factor, InvoiceDto invoice, PacketResponse response);
    protected abstract Task InsertTaxFactors(List<TTaxFactor> taxFactors);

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
            var invoices = new List<(TFactor Factor, InvoiceDto Invoice)>();
            foreach (var factor in Factors)
                invoices.Add((factor, BuildInvoice(factor, ecoNumber, MemberId.Trim())));

            var taxApi = taxService.GetTaxApi(MemberId.Trim(), privateKey);
            var responses = await taxService.SendInvoices(invoices.Select(a => a.Invoice).ToList(), taxApi);
            if (responses.Count == 0)
            {
                dialogService.ShowMessageDialog("خطا", "ارسال صورتحساب ها ناموفق بود");
                return;
            }

            // The authority answers one packet per invoice, in the order sent.
            var taxFactors = new List<TTaxFactor>();
            var references = new Dictionary<int, string>();
            for (var i = 0; i < invoices.Count && i < responses.Count; i++)
            {
                var (factor, invoice) = invoices[i];
                var response = responses[i];
                taxFactors.Add(CreateTaxFactor(factor, invoice, response));
                if (!string.IsNullOrEmpty(response.ReferenceNumber))
                    references[GetFactorId(factor)] = response.ReferenceNumber;
            }
            await InsertTaxFactors(taxFactors);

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
