/*
 * Shows a buy factor's transaction in a dialog, side by side as the platform reports it and as the
 * accounting data records it. OnDialogOpened takes the factor from the "factor" parameter,
 * requests the platform invoice using the factor's serial parsed as a Guid and its date, and fills
 * ArgonTransactionFields from the payload. It then loads the commission document and the seller
 * from the repository and builds FactorTransactionFields as key/value pairs. Each list is filled
 * only once, when the dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels;

internal class BuyFactorCompareDViewModel : BindableBase, IDialogAware
{
    #region Fields

    private readonly IArgonService argonService;
    private readonly IDialogService dialogService;
    private readonly IArgonRepo repo;

    private BuyFactorDto buyFactor;

    #endregion

    #region Properties

    /// <summary>
    /// Platform side of the comparison, filled from response.Payload.Data.
    /// </summary>
    public ObservableCollection<ArgonTransactionField> ArgonTransactionFields { get; set; } = new();

    /// <summary>
    /// Accounting side of the comparison, built from the factor, its first article and the
    /// commission lookup.
    /// </summary>
    public ObservableCollection<ArgonTransactionField> FactorTransactionFields { get; set; } = new();

    #endregion

    public BuyFactorCompareDViewModel(
        IArgonService argonService,
        IDialogService dialogService,
        IArgonRepo repo)
    {
        this.argonService = argonService;
        this.dialogService = dialogService;
        this.repo = repo;
    }

    #region Interface Implementation

    public string Title => "مقایسه تراکنش پلتفرم و نرم افزار حسابداری";

    /// <summary>
    /// This class never raises the event; CanCloseDialog always permits closing.
    /// </summary>
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// Serial must be a Guid string, or Guid.Parse throws inside this async void method. A null
    /// response or a non-Ok status shows a message and stops before either list is filled.
    /// </summary>
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        buyFactor = parameters.GetValue<BuyFactorDto>("factor");

        Response<ArgonTransactionData> response = await argonService
            .GetInvoice(Guid.Parse(buyFactor.BuyFactor.Serial), buyFactor.BuyFactor.Date);

        if (response is null)
        {
            dialogService.ShowMessageDialog("هشدار", "خطا در دریافت اطلاعات از پلتفرم");
            return;
        }

        if (response.Status != ResponseStatus.Ok)
        {
            dialogService.ShowMessageDialog("هشدار", $"خطا: {response.Message}");
            return;
        }

        ArgonTransactionFields.AddRange(response.Payload.Data);

        var doc = await repo.GetCommissionDoc(buyFactor.BuyFactor.Serial);

        var seller = await repo.GetPerson(buyFactor.BuyFactor.CustomerId);

        // Commission is the Amount of the first child document that has an article naming a person
        // with the seller's national code. A null document, null children or no match all yield
        // null, which the N0 interpolation renders as an empty string.
        decimal? commission = doc
            ?.Children
            ?.FirstOrDefault(a => a.FloatDocArticles.Any(x => x.FloatItem?.Person?.NationalCode == seller?.NationalCode))
            ?.Amount;

        // Quantity, product and price come from the first article only, and First throws if the
        // factor has no articles.
        List<ArgonTransactionField> factorTransactionFields = new()
        {
            new("شناسه", buyFactor.BuyFactor.Serial),
            new("تاریخ", buyFactor.BuyFactor.Date.ToString()),
            new("نام فروشنده", buyFactor.BuyFactor.Customer.Name),
            new("کد ملی فروشنده", buyFactor.BuyFactor.Customer.Person.NationalCode),
            new("موبایل فروشنده", buyFactor.BuyFactor.Customer.Person.Mobile),
            new("مقدار", buyFactor.BuyFactor.BuyFactorArticles.First().Quantity.ToString()),
            new("جفت ارز", buyFactor.BuyFactor.BuyFactorArticles.First().Product.Name),
            new("کمیسیون فروشنده", $"{commission:N0}"),
            new("قیمت", buyFactor.BuyFactor.BuyFactorArticles.First().Price.ToString())
        };


        FactorTransactionFields.AddRange(factorTransactionFields);
    }

    private string FormatValue(ArgonTransactionField a)
    {
        return a.Key.Contains("قیمت") ? $"{a.Value:N0}" : a.Value;
    }

    #endregion
}
