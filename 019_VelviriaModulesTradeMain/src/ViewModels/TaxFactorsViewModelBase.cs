using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Models.Dtos.Trade;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Main.ViewModels;

/// <summary>
/// The tax hub's factor pages (TaxContent region of TaxManagementView): formal factors filtered by
/// date and tax identifiers, paged by the view; the selected ones are sent through their send dialog,
/// or their latest sent invoice is asked about and its stored tax row updated from the answer.
/// </summary>
internal abstract class TaxFactorsViewModelBase<TDto, TTaxFactor> : ViewModelBase, INavigationAware where TTaxFactor : class
{
    protected readonly ISellService sellService;
    protected readonly ITaxService taxService;
    protected readonly IDialogService dialogService;
    private bool isLoaded;
    private TaxFactorFindRequest filterRequest = new();

    public ObservableCollection<object> SelectedFactors { get; set; } = [];
    public DateTime? FromDate { get; set; }
    public DateTime? UntilDate { get; set; }
    public string TaxUId { get; set; }
    public string TaxReferenceId { get; set; }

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

    public DelegateCommand FilterCommand { get; }
    public DelegateCommand SendCommand { get; }
    public DelegateCommand CheckStatusCommand { get; }

    protected TaxFactorsViewModelBase(ISellService sellService, ITaxService taxService, IDialogService dialogService)
    {
        this.sellService = sellService;
        this.taxService = taxService;
        this.dialogService = dialogService;
        FilterCommand = new DelegateCommand(Filter);
        SendCommand = new DelegateCommand(Send);
        CheckStatusCommand = new DelegateCommand(CheckStatus);
    }

    protected abstract string SendDialogName { get; }
    protected abstract Task<IEnumerable<TDto>> GetPage(TaxFactorFindRequest request);
    protected abstract int GetCount(TaxFactorFindRequest request);
    /// <summary>The factor entities of the selected rows, as the send dialog takes them under "factors".</summary>
    protected abstract object GetFactors(List<TDto> rows);
    protected abstract TTaxFactor LatestTaxFactor(TDto row);
    protected abstract string ReferenceOf(TTaxFactor taxFactor);
    protected abstract void ApplyStatus(TTaxFactor taxFactor, string status, TaxStatusRoot answer);
    protected abstract Task UpdateTaxFactors(List<TTaxFactor> taxFactors);

    internal int GetFactorsCount() => GetCount(filterRequest);

    internal IEnumerable<TDto> GetFactors(int skip, int take)
    {
        filterRequest.Skip = skip;
        filterRequest.Take = take;
        return AsyncHelpers.RunSync(() => GetPage(filterRequest));
    }

    private void Filter()
    {
        filterRequest = new TaxFactorFindRequest
        {
            FromDate = FromDate,
            UntilDate = UntilDate,
            TaxUId = string.IsNullOrWhiteSpace(TaxUId) ? null : TaxUId.Trim(),
            TaxReferenceId = string.IsNullOrWhiteSpace(TaxReferenceId) ? null : TaxReferenceId.Trim()
        };
        SelectedFactors.Clear();
        RefreshFactors();
    }

    private void Send()
    {
        if (!SelectedFactors.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
            return;
        }
        var parameters = new DialogParameters { { "factors", GetFactors(SelectedFactors.Cast<TDto>().ToList()) } };
        dialogService.ShowDialog(SendDialogName, parameters, r => Filter());
    }

    private async void CheckStatus()
    {
        var taxFactors = SelectedFactors.Cast<TDto>().Select(LatestTaxFactor)
            .Where(a => a != null && !string.IsNullOrEmpty(ReferenceOf(a))).ToList();
        if (taxFactors.Count == 0)
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ صورتحساب ارسال شده ای انتخاب نشده است");
            return;
        }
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
            var taxApi = taxService.GetTaxApi(MemberId.Trim(), privateKey);
            var results = await taxService.GetInvoiceStatus(taxFactors.Select(ReferenceOf).ToList(), taxApi);
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var updated = new List<TTaxFactor>();
            foreach (var taxFactor in taxFactors)
            {
                var result = results.FirstOrDefault(a => a.ReferenceNumber == ReferenceOf(taxFactor));
                if (result == null)
                    continue;
                // An invoice still in progress has no answer yet; only its status is kept.
                var answer = result.Status == "IN_PROGRESS" || result.Data == null
                    ? null
                    : JsonSerializer.Deserialize<TaxStatusRoot>(result.Data.ToString(), options);
                ApplyStatus(taxFactor, result.Status, answer);
                updated.Add(taxFactor);
            }
            await UpdateTaxFactors(updated);
            dialogService.ShowMessageDialog("پیام", $"وضعیت {updated.Count} صورتحساب به روز شد");
            RefreshFactors();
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

    /// <summary>Error or warning messages of an answer, one a line.</summary>
    protected static string Messages(List<TaxStatusError?> items) =>
        items == null ? null : string.Join("\n", items.Where(a => a != null).Select(a => a.message));

    public override bool IsRepeat => false;
    public bool IsNavigationTarget(NavigationContext navigationContext) => true;
    public void OnNavigatedFrom(NavigationContext navigationContext) { }
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (isLoaded) return;
        isLoaded = true;
        RefreshFactors();
    }
}
