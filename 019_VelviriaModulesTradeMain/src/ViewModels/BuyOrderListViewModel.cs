/*
 * Backs a WPF grid page of buy order factors, with Prism commands to add, edit, remove, print,
 * filter, transfer and reorder them, and to text a customer about one. Rows load through
 * GetBuyFactorsCount and GetBuyFactors, which share filterRequest as set by the filter dialog.
 * GetBuyFactors also keeps its latest result in factors, and SetSummaries totals the grid's
 * summary cells from that list. Single-row commands act on BuyFactor, while Transfer acts on
 * SelectedFactors, which can hold several rows once ChangeSelectionMode switches to Extended.
 * Printing loads Stimulsoft report templates, fills their variables and registers an Items data
 * source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Inputs;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Service.Contracts;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using Syncfusion.UI.Xaml.Grid;
using TaxCollectData.Library;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class BuyOrderListViewModel : ViewModelBase, INavigationAware
{
    #region [ Fields ]

    private readonly IBuyService buyService;
    private readonly IRegionManager regionManager;
    private readonly IDialogService dialogService;
    private readonly ISharedAccountService accountService;
    private readonly ISharedFloatService floatService;
    private readonly ISharedSmsService smsService;
    /// <summary>
    /// Filter chosen in the factor filter dialog, or null until one is chosen. GetBuyFactors and
    /// GetBuyFactorsCount read it, and GetBuyFactors overwrites its Skip and Take on every call, so
    /// the stored request always carries the last page asked for.
    /// </summary>
    private SellFactorFindRequest filterRequest;
    private bool isLoaded;
    /// <summary>
    /// Reused buffer holding the latest GetBuyFactors result. It is cleared and refilled in place
    /// rather than replaced, so every caller shares one instance.
    /// </summary>
    private List<BuyFactorDto> factors = new();
    /// <summary>
    /// Current grid row. SendSms, Print and OpenDoc do nothing while it is null.
    /// </summary>
    private BuyFactorDto buyFactor;
    private GridSelectionMode selectionMode = GridSelectionMode.Single;
    public GridSelectionMode SelectionMode
    {
        get => selectionMode;
        set => SetProperty(ref selectionMode, value);
    }

    public BuyFactorDto BuyFactor
    {
        get => buyFactor;
        set => SetProperty(ref buyFactor, value);
    }

    #endregion

    #region [ Props ]

    public ObservableCollection<BuyFactorDto> BuyFactors { get; set; } = new();
    public ObservableCollection<object> SelectedFactors { get; set; } = new();

    #endregion

    #region [ Cmds ]

    public DelegateCommand AddFactorCommand { get; set; }
    public DelegateCommand<BuyFactorDto> EditFactorCommand { get; set; }
    public DelegateCommand<BuyFactorDto> RemoveFactorCommand { get; set; }
    public DelegateCommand RefreshCommand { get; set; }
    public DelegateCommand OpenDocCommand { get; set; }
    public DelegateCommand PrintCommand { get; set; }
    public DelegateCommand FilterFactorsCommand { get; set; }
    public DelegateCommand<object> SetSummariesCommand { get; set; }
    public DelegateCommand ChangeSelectionModeCommand { get; set; }
    public DelegateCommand TransferCommand { get; set; }
    public DelegateCommand SendSmsCommand { get; set; }
    public DelegateCommand ReOrderCommand { get; set; }

    #endregion

    #region [ ctor ]

    /// <summary>
    /// The account service arrives as docService and is stored as accountService. Each command is
    /// bound to a private handler, except Refresh, which only raises a notification.
    /// </summary>
    public BuyOrderListViewModel(IBuyService buyService, IRegionManager regionManager,
        IDialogService dialogService, ISharedAccountService docService, ISharedFloatService floatService, ISharedSmsService smsService)
    {
        Title = "لیست قبض خرید";
        this.buyService = buyService;
        this.regionManager = regionManager;
        this.dialogService = dialogService;
        accountService = docService;
        this.floatService = floatService;
        this.smsService = smsService;
        AddFactorCommand = new DelegateCommand(AddFactor);
        EditFactorCommand = new DelegateCommand<BuyFactorDto>(EditFactor);
        RemoveFactorCommand = new DelegateCommand<BuyFactorDto>(RemoveFactor);
        // Raises a change notification under the name RefreshFactors instead of loading data
        // itself. ReOrder and the filter dialog's Yes result reuse this same signal.
        RefreshCommand = new DelegateCommand(() => { base.RaisePropertyChanged("RefreshFactors"); });
        OpenDocCommand = new DelegateCommand(OpenDoc);
        PrintCommand = new DelegateCommand(Print);
        FilterFactorsCommand = new DelegateCommand(FilterFactors);
        SetSummariesCommand = new DelegateCommand<object>(SetSummaries);
        TransferCommand = new DelegateCommand(Transfer);
        ChangeSelectionModeCommand = new DelegateCommand(ChangeSelectionMode);
        SendSmsCommand = new DelegateCommand(SendSms);
        ReOrderCommand = new DelegateCommand(ReOrder);
    }

    #endregion

    private void ReOrder()
    {
        // Passes the buy order transaction type so the reorder dialog works on buy orders. The
        // list is refreshed only when the dialog closes with Yes.
        IDialogParameters parameters = new DialogParameters
        {
            { "txType", TransactionTypes.BuyOrder }
        };
        dialogService.ShowDialog("ReOrderFactorsDView", parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    RefreshCommand.Execute();
                }
            });
    }

    private async void SendSms()
    {
        if (BuyFactor == null)
        {
            return;
        }

        await SendSms(BuyFactor);
    }

    /// <summary>
    /// Looks up the customer record to get the mobile number and name. It then fills the four
    /// pattern slots in order: customer name, factor date, company name, and final price with
    /// thousands separators (1250000 becomes 1,250,000 in a culture that uses commas).
    /// </summary>
    private async Task SendSms(BuyFactorDto factor)
    {
        var person = await floatService.GetPerson(factor.BuyFactor.CustomerId);
        var mobile = person.Mobile;

        var variableInputs = new List<VariableInput>() { new((byte)1, person.FloatItem.Name), new((byte)2, factor.Date), new((byte)3, ConstValues.CompanyName), new((byte)4, string.Format("{0:N0}", factor.FinalPrice)), };
        PayamakInput input = new(ConstValues.CompanyName, PatternTypes.MizanOrderFinished, variableInputs, mobile, person.FloatItemId);
        var response = await smsService.SendSms(input);
        if (response.Status != Models.Dtos.Common.Response.ResponseStatus.Ok)
        {
            // On a non-Ok status the service message is shown with the payload message. A null
            // payload adds nothing after the separator, because concatenating a null string yields
            // empty text.
            dialogService.ShowMessageDialog("هشدار", response.Message + " : " + response.Payload?.Message);
            return;
        }

        dialogService.ShowMessageDialog("پیغام", "پیام با موفقیت ارسال شد");
    }

    /// <summary>
    /// Three checks run in order, and the first one that fails stops the transfer: something must
    /// be selected, no selected factor may already be transferred, and every selected factor must
    /// be formal.
    /// </summary>
    private void Transfer()
    {
        if (!SelectedFactors.Any())
        {
            dialogService.ShowMessageDialog("هشدار", "هیچ فاکتوری انتخاب نشده است");
            return;
        }

        // A null IsTransfered counts as not transferred. If factors 12 and 15 are already
        // transferred, the warning lists "12, 15".
        var alread = SelectedFactors.Cast<BuyFactorDto>().Where(a => a.BuyFactor.IsTransfered.GetValueOrDefault()).ToList();
        if (alread.Any())
        {
            dialogService.ShowMessageDialog("هشدار", $"فاکتور های {string.Join(", ", alread.Select(a => a.BuyFactor.UId))} قبلا ارسال شده اند");
            return;
        }

        if (SelectedFactors.Cast<BuyFactorDto>().Any(a => !a.BuyFactor.IsFormal))
        {
            dialogService.ShowMessageDialog("هشدار", "فقط فاکتورهای رسمی قابلیت انتقال دارند");
            return;
        }

        DialogParameters parameters = new()
        {
            { "buyFactors", SelectedFactors.Cast<BuyFactorDto>().ToList() }
        };

        // The selected rows go to the transfer dialog as a new list, so later selection changes do
        // not alter what the dialog received.
        dialogService.ShowDialog("FactorTransferDView", parameters, null);
    }

    private void ChangeSelectionMode()
    {
        // Toggles between single-row and extended selection. Extended is what lets SelectedFactors
        // hold several rows for Transfer.
        SelectionMode = SelectionMode == GridSelectionMode.Single
            ? GridSelectionMode.Extended
            : GridSelectionMode.Single;
    }

    #region [ Functions ]

    /// <summary>
    /// Fills unbound summary cells by matching the column's mapping name and summing over factors,
    /// which is the latest loaded result. Columns not listed are left unhandled. Format n0 rounds
    /// to whole numbers with group separators, so 1234567.8 shows as 1,234,568.
    /// </summary>
    private void SetSummaries(object obj)
    {
        if (obj == null)
        {
            return;
        }

        var args = (GridUnBoundRowEventsArgs)obj;
        if (args.Column.MappingName == "TotalPrice")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.TotalPrice));
            args.Handled = true;
        }
        else if (args.Column.MappingName == "FinalPrice")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.FinalPrice));
            args.Handled = true;
        }
        else if (args.Column.MappingName == "BuyFactor.Discount")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.BuyFactor.Discount));
            args.Handled = true;
        }
        else if (args.Column.MappingName == "BuyFactor.Cost")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.BuyFactor.Cost));
            args.Handled = true;
        }
        else if (args.Column.MappingName == "BuyFactor.Extra")
        {
            args.Value = string.Format("{0:n0}", factors.Sum(a => a.BuyFactor.Extra));
            args.Handled = true;
        }
    }

    private void FilterFactors()
    {
        DialogParameters parameters = new()
        {
            { "side", PriceSides.Buy }
        };
        // The dialog's result picks the action. Yes stores the filter and refreshes the list. OK
        // loads every matching factor and prints them as a list. Retry loads every matching factor
        // and prints per-customer totals.
        dialogService.ShowDialog("FactorFilterDView", parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    base.RaisePropertyChanged("RefreshFactors");
                }
                else if (r.Result == ButtonResult.OK)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    // Asking for int.MaxValue rows gets the whole filtered set in one call. It
                    // also replaces the contents of factors, so summary totals then cover that
                    // full set.
                    var result = GetBuyFactors(0, int.MaxValue);
                    PrintItems(result);
                }
                else if (r.Result == ButtonResult.Retry)
                {
                    filterRequest = r.Parameters.GetValue<SellFactorFindRequest>("request");
                    var result = GetBuyFactors(0, int.MaxValue);
                    PrintTotalItems(result);
                }
            });
    }

    /// <summary>
    /// Depends on filterRequest having been set by the filter dialog just before, because the
    /// report's date range comes from it. An unset From or Until date shows as empty text.
    /// </summary>
    private void PrintTotalItems(IEnumerable<BuyFactorDto> result)
    {
        var path = "Reports/CustomerSellReport.mrt";
        StiReport report = new();
        report.Load(path);
        report.Dictionary.Variables["Subject"].Value = "گزارش سرجمع خرید از مشتریان";
        report.Dictionary.Variables["FromDate"].Value = filterRequest.FromDate.HasValue
            ? filterRequest.FromDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd")
            : "";
        report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
        report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue
            ? filterRequest.UntilDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd")
            : "";
        report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue
            ? filterRequest.UntilDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd")
            : "";
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        // Groups factors by customer. Each group yields the customer code and name, the factor
        // count, and the sums of final price, discount, tax and article total price. For two
        // factors with final prices 1000 and 500, Amount is the formatted 1500 and Count is 2.
        var items = result.GroupBy(a => a.BuyFactor.Customer).Select(a => new
        {
            Code = a.Key.Person.UId,
            Amount = a.Sum(x => x.FinalPrice).ToStringNumber(),
            Discount = a.Sum(x => x.TotalDiscount),
            Tax = a.Sum(x => x.TotalTax),
            TotalPrice = a.Sum(x => x.BuyFactor.BuyFactorArticles.Sum(c => c.TotalPrice)),
            Count = a.Count(),
            a.Key.Name
        }).ToList();
        report.RegBusinessObject("Items", items);
        report.RenderWithWpf(true);
        report.ShowWithWpf();
    }

    private void PrintItems(IEnumerable<BuyFactorDto> result)
    {
        var path = "Reports/SellFactorListReport.mrt";
        StiReport report = new();
        report.Load(path);
        report.Dictionary.Variables["FromDate"].Value = filterRequest.FromDate.HasValue
            ? filterRequest.FromDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd")
            : "";
        report.Dictionary.Variables["Date"].Value = DateTime.Now.ConvertMiladiToShamsi("yyyy/MM/dd");
        report.Dictionary.Variables["UntilDate"].Value = filterRequest.UntilDate.HasValue
            ? filterRequest.UntilDate.Value.ConvertMiladiToShamsi("yyyy/MM/dd")
            : "";
        // One report row per factor. DiscountDes holds the sum of tax plus Avarez over the
        // factor's articles, not its discount.
        report.RegBusinessObject("Items",
            result.Select(a => new
            {
                UId = a.BuyFactor.UId.ToString("N0"),
                a.Date,
                TotalPrice = a.TotalPrice.ToStringNumber(),
                Discount = a.BuyFactor.Discount.ToStringNumber(),
                DiscountDes = a.BuyFactor.BuyFactorArticles.Sum(d => d.Tax + d.Avarez).ToStringNumber(),
                FinalPrice = a.FinalPrice.ToStringNumber(),
                CustomerName = a.BuyFactor.Customer?.Name
            }));
        report.RenderWithWpf(true);
        report.ShowWithWpf();
    }

    /// <summary>
    /// The print-type dialog sets printType only when closed with Yes. Otherwise Default stays and
    /// the standard layout prints.
    /// </summary>
    private async void Print()
    {
        if (BuyFactor == null)
        {
            return;
        }

        SellPrintTypeDViewModel.PrintTypes printType = SellPrintTypeDViewModel.PrintTypes.Default;
        IDialogParameters parameters = new DialogParameters
        {
            { "isFactor", false },
            { "subject", "چاپ فاکتور فروش" }
        };
        dialogService.ShowDialog("SellPrintTypeDView", parameters,
            r =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    printType = r.Parameters.GetValue<SellPrintTypeDViewModel.PrintTypes>("printType");
                }
            });

        // This check runs after ShowDialog returns. Prism's ShowDialog is modal, so the callback
        // has already run by then.
        if (printType == SellPrintTypeDViewModel.PrintTypes.Default)
        {
            var path = "Reports/BuyFactor.mrt";
            StiReport report = new();
            report.Load(path);
            // The null-conditional chain yields an empty document number when the factor has no
            // linked accounting document.
            report.Dictionary.Variables["DocUId"].Value = BuyFactor?.BuyFactor?.DocReference?.Doc?.UId.ToString() ?? "";
            report.Dictionary.Variables["Date"].Value = BuyFactor.Date;
            report.Dictionary.Variables["UId"].Value =
                BuyFactor.BuyFactor.UId.ToString();
            report.Dictionary.Variables["Person"].Value = BuyFactor.BuyFactor.Customer.Name;
            report.Dictionary.Variables["Cost"].Value =
                BuyFactor.BuyFactor.Cost.ToString();
            report.Dictionary.Variables["Extra"].Value =
                BuyFactor.BuyFactor.Extra.ToString();
            // In this layout, Discount sums article-level discounts only. The factor-level
            // discount is not included here.
            report.Dictionary.Variables["Discount"].Value = BuyFactor.BuyFactor.BuyFactorArticles.Sum(a => a.Discount)
                .ToString();
            report.Dictionary.Variables["FinalPrice"].Value =
                BuyFactor.FinalPrice.ToString();
            report.Dictionary.Variables["Title"].Value = "قبض انبار";
            report.RegBusinessObject("Items", BuyFactor.BuyFactor.BuyFactorArticles.Select(a => new
            {
                ProductName = a.Product.Name,
                UnitName = a.Unit.Name,
                a.Price,
                a.Quantity,
                TotalPrice = a.TotalPrice,
                Discount = a.Discount,
                Tax = a.Tax + a.Avarez,
                FinalPrice = a.FinalPrice,
                ProductCode = a.Product.UId,
            }));
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }
        else if (printType == SellPrintTypeDViewModel.PrintTypes.Box)
        {
            var path = "Reports/BuyFactorBox.mrt";

            // The box layout needs the customer's address, phones, postal code and UId, so the
            // person record is fetched before the report is filled.
            var person = await floatService.GetPerson(BuyFactor.BuyFactor.CustomerId);
            StiReport report = new();
            report.Load(path);
            var customerDiscount = 0M;
            // Sums each article's customer-percentage discount. An article with TotalPrice 2000 at
            // 10 percent adds 200, and articles at zero percent are skipped.
            foreach (var article in BuyFactor.BuyFactor.BuyFactorArticles.Where(a =>
                         a.CustomerDiscountPercent > decimal.Zero))
            {
                var per = article.TotalPrice * (article.CustomerDiscountPercent / 100);
                customerDiscount += per;
            }

            report.Dictionary.Variables["Date"].Value = BuyFactor.Date;
            report.Dictionary.Variables["UId"].Value =
                BuyFactor.BuyFactor.UId.ToString();
            report.Dictionary.Variables["Person"].Value = BuyFactor.BuyFactor.Customer.Name;
            report.Dictionary.Variables["FinalPrice"].Value =
                BuyFactor.FinalPrice.ToString();
            report.Dictionary.Variables["Address"].Value = person.Address;
            report.Dictionary.Variables["Phone"].Value = person.Phone;
            report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
            report.Dictionary.Variables["FactorType"].Value =
                "فاکتور خرید";

            report.Dictionary.Variables["FinalPriceValue"].Value =
                HumanReadableInteger.NumberToText(BuyFactor.FinalPrice, Language.Persian) + " ریال";
            report.Dictionary.Variables["Mobile"].Value = person.Mobile;
            report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
            report.Dictionary.Variables["FactorDesc"].Value = BuyFactor.BuyFactor.Desc;
            report.Dictionary.Variables["TotalPrice"].Value =
                BuyFactor.BuyFactor.BuyFactorArticles.Sum(a => a.TotalPrice)
                    .ToString();
            report.Dictionary.Variables["DiscountMain"].Value = customerDiscount.ToString();
            // Everything discounted beyond the customer percentage: article discounts plus the
            // factor discount, minus customerDiscount. With 300 in article discounts, a factor
            // discount of 100 and a customerDiscount of 200, this shows 200.
            report.Dictionary.Variables["DiscountExtra"].Value = (BuyFactor.BuyFactor.BuyFactorArticles
                .Sum(a => a.Discount) + BuyFactor.BuyFactor.Discount - customerDiscount).ToString();
            report.Dictionary.Variables["PersonUId"].Value = person.UId.ToString();
            // The User variable is filled only if the loaded template defines it.
            if (report.Dictionary.Variables.Contains("User"))
            {
                report.Dictionary.Variables["User"].Value = ConstValues.User.Name;
            }

            report.RegBusinessObject("Items", BuyFactor.BuyFactor.BuyFactorArticles.Select(a
                => new
                {
                    ProductName = a.Product.Name,
                    BoxCount = GetBox(a.Product, a.Quantity),
                    ProductCode = a.Product.UId,
                    InBoxCount = a.Product.InBoxCount,
                    CustomerDiscountPercent =
                        $"{(a.CustomerDiscountPercent == decimal.Zero ? "0" : a.CustomerDiscountPercent.StupidFormat())} % ",
                    OtherDiscountPercent = $"{GetDiscountPercent(a.TotalPrice, a.Discount).StupidFormat()} % ",
                    PriceWithTax = string.Format("{0:n2}",
                        a.FinalPrice - GetDiscountExtra(BuyFactor.BuyFactor.Discount, a.TotalPrice,
                            BuyFactor.BuyFactor.BuyFactorArticles.Sum(c => c.TotalPrice))),
                    UnitPrice = a.Price,
                    Identifier = a.Product.Identifier,
                    a.Quantity
                }));
            report.RenderWithWpf(true);
            report.ShowWithWpf();
        }
    }

    /// <summary>
    /// Spreads a factor-level discount over lines in proportion to their totals. A discount of 1000
    /// over a total of 10000 gives a line totalling 2500 a share of 250. Decimal division throws
    /// when total is zero.
    /// </summary>
    private decimal GetDiscountExtra(decimal discount, decimal totalPrice, decimal total)
    {
        var per = discount / total;
        return totalPrice * per;
    }

    /// <summary>
    /// Expresses a discount as a percentage of the line total, so 500 off 2000 gives 25. A zero
    /// totalPrice makes the decimal division throw.
    /// </summary>
    private decimal GetDiscountPercent(decimal totalPrice, decimal discount)
    {
        return (discount / totalPrice) * 100;
    }

    /// <summary>
    /// Number of boxes as a decimal. For example, 30 units at 12 per box gives 2.5, which is then
    /// passed to StupidFormat.
    /// </summary>
    private string GetBox(TrProducts product, decimal quantity)
    {
        return (quantity / (decimal)product.InBoxCount).StupidFormat();
    }

    private void OpenDoc()
    {
        if (BuyFactor == null)
        {
            return;
        }

        // Finds the accounting document by the BuyOrder reference type and the factor's Id. It
        // then opens that document in edit mode by its UId.
        var doc = accountService.GetDocFromReference(DocReferenceTypes.BuyOrder, BuyFactor.BuyFactor.Id);
        if (doc == null)
        {
            dialogService.ShowMessageDialog("هشدار", "سند فاکتور یافت نشد");
            return;
        }

        NavigationParameters parameters = new() { { "isEdit", true }, { "docUId", doc.UId } };
        regionManager.RequestNavigate("ContentRegion", "AddDocView", parameters);
    }

    /// <summary>
    /// Before asking for confirmation, every warehouse used by an article that is not open to all
    /// users must list the current user among its accesses. The first warehouse that fails stops
    /// the removal and is named in the warning.
    /// </summary>
    private void RemoveFactor(BuyFactorDto obj)
    {
        if (obj == null)
        {
            return;
        }

        if (obj.BuyFactor.BuyFactorArticles.Any(a => !a.Warehouse.HasAccessForAllUsers))
        {
            foreach (var warehouse in obj.BuyFactor.BuyFactorArticles.Select(a => a.Warehouse)
                         .Where(a => !a.HasAccessForAllUsers))
            {
                if (!warehouse.WarehouseAccesses.Any(a => a.UserId == ConstValues.User.Id))
                {
                    dialogService.ShowMessageDialog("هشدار", $"شما دسترسی کار با انبار {warehouse.Name} را ندارید");
                    return;
                }
            }
        }

        dialogService.ShowMessageDialog("هشدار", $"آیا از حذف قبض انبار {obj.BuyFactor.UId} اطمینان دارید؟",
            DialogButtons.YesNo, (r) =>
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // The request link is checked and updated first. After that, the accounting
                    // document and then the factor are removed in the services, and last of all
                    // the row leaves the grid.
                    if (buyService.IsFromRequest(obj.BuyFactor.UId))
                    {
                        buyService.UpdateRequestResults(obj.BuyFactor.UId);
                    }

                    accountService.RemoveBuyDoc(obj.BuyFactor);
                    buyService.RemoveBuyFactor(obj.BuyFactor);
                    BuyFactors.Remove(obj);
                }
            });
    }

    private void EditFactor(BuyFactorDto obj)
    {
        if (obj == null)
        {
            return;
        }

        // Transferred factors need the TrBillEditTransfered permission to be edited. Factors
        // created from a purchase request cannot be edited at all, whatever the user's
        // permissions.
        if (obj.BuyFactor.IsTransfered.GetValueOrDefault() &&
            !ConstValues.Permissions.Contains(PermissionEnums.TrBillEditTransfered))
        {
            dialogService.ShowMessageDialog("هشدار", $"شما دسترسی لازم برای ویرایش فاکتورهای منتقل شده را ندارید");
            return;
        }

        if (buyService.IsFromRequest(obj.BuyFactor.UId))
        {
            dialogService.ShowMessageDialog("هشدار", "امکان ویرایش فاکتورهای حاصل از درخواست خرید وجود ندارد");
            return;
        }

        // The factor entity, not the row wrapper, is passed to BuyOrderView under the key
        // "factor". The empty callback ignores the navigation result.
        NavigationParameters parameters = new() { { "factor", obj.BuyFactor } };
        regionManager.RequestNavigate("ContentRegion", "BuyOrderView", result =>
        {
        }, parameters);
    }

    private void AddFactor()
    {
        // Opens BuyOrderView with no parameters, so no existing factor is passed in.
        regionManager.RequestNavigate("ContentRegion", "BuyOrderView");
    }

    #endregion

    #region [ Navigations ]

    public override bool IsRepeat => false;

    /// <summary>
    /// Returning true makes Prism reuse this instance when navigating back to the view, rather than
    /// creating a new one.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }

    #endregion

    #region [ Background ]

    /// <summary>
    /// Loads on a separate thread so the call returns at once. isLoaded is set before the load
    /// finishes.
    /// </summary>
    private void GetBuyOrders()
    {
        Thread thread = new(RunBackgroundInitializations);
        thread.Start();
        isLoaded = true;
    }

    private void RunBackgroundInitializations()
    {
        var buyFactors = buyService.GetAllBuyFactors().ToList();

        // The ObservableCollection is bound to the UI, so it is cleared and refilled on the
        // dispatcher thread rather than on the worker thread.
        Application.Current.Dispatcher.Invoke(new Action(() =>
        {
            BuyFactors.Clear();
            BuyFactors.AddRange(buyFactors);
        }));
    }

    #endregion


    #region [ Factor ]

    internal int GetBuyFactorsCount()
    {
        // Passes the current filter, which may be null, so the count matches the rows
        // GetBuyFactors returns under the same filter.
        return buyService.GetAllBuyFactorsCount(filterRequest);
    }

    internal IEnumerable<BuyFactorDto> GetBuyFactors(int skip, int take)
    {
        // Blocks until the lookup completes. With no filter set, a fresh request carrying only
        // skip and take is used. With a filter, its paging fields are overwritten first.
        var buyFactors = AsyncHelpers.RunSync(() =>
        {
            if (filterRequest != null)
            {
                filterRequest.Skip = skip;
                filterRequest.Take = take;
                return buyService.GetAllBuyFactors(filterRequest);
            }

            return buyService.GetAllBuyFactors(new SellFactorFindRequest { Skip = skip, Take = take });
        });
        factors.Clear();
        factors.AddRange(buyFactors);
        return factors;
    }

    #endregion
}
