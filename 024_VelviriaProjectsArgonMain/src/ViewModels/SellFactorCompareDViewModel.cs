using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velviria.Libs.Core.Extensions;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace Velviria.Projects.Argon.Main.ViewModels;

// Dialog comparing a platform sale transaction with the accounting sell factor and the buyer's
// commission side by side, as BuyFactorCompareDViewModel does for a purchase.
internal class SellFactorCompareDViewModel : BindableBase, IDialogAware
{
    private readonly IArgonService argonService;
    private readonly IDialogService dialogService;
    private readonly IArgonRepo repo;

    private ArgonSellFactorDto sellFactor;

    public ObservableCollection<ArgonTransactionField> ArgonTransactionFields { get; set; } = new();

    public ObservableCollection<ArgonTransactionField> FactorTransactionFields { get; set; } = new();

    public SellFactorCompareDViewModel(IArgonService argonService, IDialogService dialogService, IArgonRepo repo)
    {
        this.argonService = argonService;
        this.dialogService = dialogService;
        this.repo = repo;
    }

    public string Title => "مقایسه تراکنش پلتفرم و نرم افزار حسابداری";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed()
    {
    }

    // Expects an ArgonSellFactorDto under "factor" whose Serial is a Guid.
    public async void OnDialogOpened(IDialogParameters parameters)
    {
        sellFactor = parameters.GetValue<ArgonSellFactorDto>("factor");
        var factor = sellFactor.SellFactor;

        var response = await argonService.GetInvoice(Guid.Parse(factor.Serial), factor.Date);
        if (response is null)
        {
            dialogService.ShowMessageDialog("هشدار", "خطا در دریافت اطلاعات از پلتفرم");
            return;
        }

        if (response.Status != ResponseStatus.Success)
        {
            dialogService.ShowMessageDialog("هشدار", $"خطا: {response.Message}");
            return;
        }

        ArgonTransactionFields.AddRange(response.Payload.Data);

        var doc = await repo.GetCommissionDoc(factor.Serial);
        var buyer = await repo.GetPerson(factor.CustomerId);

        // The buyer's commission is the first child of the commission document with an article on
        // the buyer's national code.
        decimal? commission = doc
            ?.Children
            ?.FirstOrDefault(a => a.FloatDocArticles.Any(x => x.FloatItem?.Person?.NationalCode == buyer?.NationalCode))
            ?.Amount;

        var article = factor.Articles.First();
        FactorTransactionFields.AddRange(new List<ArgonTransactionField>
        {
            new("شناسه", factor.Serial),
            new("تاریخ", factor.Date.ToString()),
            new("نام خریدار", factor.Customer?.Name),
            new("کد ملی خریدار", factor.Customer?.Person?.NationalCode),
            new("موبایل خریدار", factor.Customer?.Person?.Mobile),
            new("مقدار", article.Quantity.ToString()),
            new("جفت ارز", article.Product?.Name),
            new("کمیسیون خریدار", $"{commission:N0}"),
            new("قیمت", article.Price.ToString())
        });
    }
}
