/*
 * Drives the sales pre-invoice screen. It loads pre-orders from the sell service, keeps those with
 * remaining quantity in a master list and shows a filtered view of them, while fully used ones go
 * to a separate list. The filter property rebuilds the visible list from the master list each time
 * it is set, so every load or add must update the master list first. Commands open dialogs or
 * navigate the content region for adding, editing, converting and status, remove entries through
 * the service, and print a Stimulsoft report. Add events append entries, and update events force a
 * reload on the next visit.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Core.Helpers;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Modules.Trade.Data.Events;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Modules.Trade.Main.Views;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using NumberToWordsLib;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Velviria.Modules.Trade.Main.ViewModels;

class SellPreOrdersViewModel : ViewModelBase, INavigationAware
{
    /// <summary>
    /// Set after the first load in OnNavigatedTo and cleared by the update event. While it is true,
    /// navigating back here keeps the current lists.
    /// </summary>
    private bool loaded;

    private readonly IRegionManager regionManager;
    private readonly ISellService sellService;
    private readonly IDialogService dialogService;


    private readonly ISharedFloatService floatService;
    
    /// <summary>
    /// The initializer does not run the setter, so the visible list stays empty until GetInitValues
    /// assigns this property.
    /// </summary>
    private UncompleteRequestTypes? uncompleteRequestType = UncompleteRequestTypes.Clear;
    public UncompleteRequestTypes? UncompleteRequestType
    {
        get => uncompleteRequestType;
        set
        {
            SetProperty(ref uncompleteRequestType, value);
            // A null value is stored but leaves the visible list as it is. Any non-null value,
            // even the current one, clears and refills the list from allUncompletePreOrders,
            // because the rebuild does not depend on SetProperty's result.
            if (value.HasValue)
            {
                UncompleteRequests.Clear();
                switch (value)
                {
                    case UncompleteRequestTypes.Clear:
                        // Clear keeps pre-orders where every article still has Remain equal to
                        // Quantity and ExpireDate is now or later. For example, articles with
                        // Quantity 5 and Remain 5 qualify, but one article with Remain 3 moves the
                        // order to Naqes.
                        UncompleteRequests.AddRange(allUncompletePreOrders.Where(a => a.PreOrder.PreOrderArticles.All(x => x.Remain == x.Quantity) && a.PreOrder.ExpireDate >= DateTime.Now));
                       break;
                    case UncompleteRequestTypes.Naqes:
                        UncompleteRequests.AddRange(allUncompletePreOrders.Where(a => a.PreOrder.PreOrderArticles.Any(x => x.Remain != x.Quantity) && a.PreOrder.ExpireDate >= DateTime.Now));
                        break;
                    case UncompleteRequestTypes.Expired:
                        // Expired ignores article remains, so an order past its date shows here
                        // whatever its articles hold. The other two cases exclude it.
                        UncompleteRequests.AddRange(allUncompletePreOrders.Where(a => a.PreOrder.ExpireDate < DateTime.Now));
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Master list of pre-orders that still have some article with Remain above zero. The filter
    /// cases only select from it.
    /// </summary>
    private List<PreOrderDto> allUncompletePreOrders = new List<PreOrderDto>();
    public ObservableCollection<PreOrderDto> UncompleteRequests { get; set; } = [];
    public ObservableCollection<PreOrderDto> CompleteRequests { get; set; } = [];

    /// <summary>
    /// Backing field of the selected row. ShowRequestStatus reads it directly instead of through
    /// the property.
    /// </summary>
    private PreOrderDto preOrder;
    public PreOrderDto UncompleteRequest
    {
        get { return preOrder; }
        set { SetProperty(ref preOrder, value); }
    }

    public DelegateCommand? AddRequestCommand { get; set; }
    public DelegateCommand? ConvertToBuyFactorCommand { get; set; }
    public DelegateCommand<object>? SetRequestTypesCommand { get; set; }
    public DelegateCommand? ShowRequestStatusCommand { get; set; }
    public DelegateCommand? RefreshCommand { get; set; }
    public DelegateCommand<PreOrderDto>? PrintCommand { get; set; }
    public DelegateCommand<PreOrderDto>? RemoveRequestCommand { get; set; }
    public DelegateCommand<PreOrderDto>? UpdateRequestCommand { get; set; }

    public SellPreOrdersViewModel(IRegionManager regionManager, ISellService sellService, IDialogService dialogService, IEventAggregator eventAggregator, ISharedFloatService floatService)
    {
        AddRequestCommand = new DelegateCommand(AddRequest);
        ConvertToBuyFactorCommand = new DelegateCommand(ConvertToSellFactor);
        ShowRequestStatusCommand = new DelegateCommand(ShowRequestStatus);
        SetRequestTypesCommand = new DelegateCommand<object>(SetRequestTypes);
        RefreshCommand = new DelegateCommand(Refresh);
        PrintCommand = new DelegateCommand<PreOrderDto>(Print);
        RemoveRequestCommand = new DelegateCommand<PreOrderDto>(RemoveRequest);
        UpdateRequestCommand = new DelegateCommand<PreOrderDto>(UpdateRequest);

        Title = "پیش فاکتورها";

        this.regionManager = regionManager;
        this.sellService = sellService;
        this.dialogService = dialogService;

        this.floatService = floatService;

        eventAggregator.GetEvent<AddPreOrderEvent>().Subscribe(HandleAddRequest);
        eventAggregator.GetEvent<UpdatePreOrderEvent>().Subscribe(HandleUpdateBuyRequest);
    }

    private void UpdateRequest(PreOrderDto obj)
    {
        if (obj is null)
        {
            return;
        }

        // The check is on the current filter, not on the row, so edits are only allowed while the
        // Clear filter is active.
        if (UncompleteRequestType != UncompleteRequestTypes.Clear)
        {
            dialogService.ShowMessageDialog("هشدار", "فقط پیش فاکتورهای ناقص نشده می توانند ویرایش شوند");
            return;
        }

        // AddPreOrderView receives the pre-order entity under the key factor.
        NavigationParameters parameters = new NavigationParameters
        {
            { "factor", obj.PreOrder }
        };
        regionManager.RequestNavigate("ContentRegion", nameof(AddPreOrderView), parameters);
    }

    private void RemoveRequest(PreOrderDto obj)
    {
        if (obj is null)
        {
            return;
        }

        dialogService.ShowMessageDialog("هشدار", 
            "آیا از حذف این پیش فاکتور اطمینان دارید؟ \n در صورتی که پیش فاکتور ناقص شده باشد یا تکمیل شده باشد، فاکتورهای فروش باقی می ماند اما پیش فاکتور بطور کامل حذف می شود", 
            MessageDialogButtons.YesNo,
            async r => 
            {
                if (r.Result == ButtonResult.Yes)
                {
                    // Removal is awaited before the row leaves the lists. allUncompletePreOrders
                    // drops the entry too, so switching filters does not bring it back.
                    await sellService.RemovePreOrder(obj.PreOrder);
                    UncompleteRequests.Remove(obj);
                    allUncompletePreOrders.Remove(obj);
                    CompleteRequests.Remove(obj);
                }
            });
    }

    private async void Print(PreOrderDto preFactor)
    {
        if (preFactor is null)
        {
            return;
        }

        dialogService.ShowMessageDialog("هشدار", "برای چاپ، پیش فاکتور اولیه بدون در نظر گرفتن ناقصی ها چاپ خواهد شد");

        var reportFile = "Reports/SellFactor.mrt";
        // The person is loaded by PersonFloatId, using 0 when it is null, and its address and
        // contact fields fill the report header.
        var person = await floatService.GetPerson(preFactor.PreOrder.PersonFloatId.GetValueOrDefault());

        StiReport report = new StiReport();
        report.Load(reportFile);

        report.Dictionary.Variables["Deposit"].Value = "";
        report.Dictionary.Variables["Date"].Value = preFactor.Date;
        report.Dictionary.Variables["UId"].Value = preFactor.PreOrder.UId.ToString();
        report.Dictionary.Variables["Person"].Value = preFactor.PreOrder.PersonFloat?.Name;
        report.Dictionary.Variables["Cost"].Value = preFactor.PreOrder.Cost.ToString();
        report.Dictionary.Variables["Extra"].Value = preFactor.PreOrder.Extra.ToString();
        report.Dictionary.Variables["FactorDiscount"].Value = preFactor.PreOrder.Discount.ToString();
        // The tax total adds each article's Tax and Avarez.
        report.Dictionary.Variables["Tax"].Value = (preFactor.PreOrder.PreOrderArticles.Sum(x => x.Tax + x.Avarez)).ToString();
        report.Dictionary.Variables["FinalPrice"].Value = preFactor.FinalPrice.ToString();
        report.Dictionary.Variables["Address"].Value = person.Address;
        report.Dictionary.Variables["Phone"].Value = person.Phone;
        report.Dictionary.Variables["CompanyName"].Value = ConstValues.CompanyName;
        report.Dictionary.Variables["FactorType"].Value = "پیش فاکتور فروش";
        // The final price is also written out in Persian words, with the rial unit appended.
        report.Dictionary.Variables["FinalPriceValue"].Value = HumanReadableInteger.NumberToText(preFactor.FinalPrice, Language.Persian) + " ریال";
        report.Dictionary.Variables["Mobile"].Value = person.Mobile;
        report.Dictionary.Variables["PostalCode"].Value = person.PostalCode;
        report.Dictionary.Variables["FactorDesc"].Value = preFactor.PreOrder.Desc;
        report.Dictionary.Variables["ExpireDate"].Value = preFactor.ExpireDate;

        if (report.Dictionary.Variables.Contains("TotalDiscountPercent"))
        {
            // Ratio of the invoice discount to the sum of article final prices. For example, 50 /
            // 1000 gives 0.05. If that sum is zero, the ratio is 0.
            var articlesFinalPrice = preFactor.PreOrder.PreOrderArticles.Sum(a => a.FinalPrice);
            report.Dictionary.Variables["TotalDiscountPercent"].Value = (articlesFinalPrice == 0 ? decimal.Zero : preFactor.PreOrder.Discount / articlesFinalPrice).ToString();
        }

        // Remains are added only when the EnableRemainingInInformalSellFactor setting exists and
        // is true. A missing setting gives null and skips this block.
        if (ConstValues.Settings.FirstOrDefault(a => a.Key == "EnableRemainingInInformalSellFactor")?.BoolValue == true)
        {
            var floatRemains = await floatService.GetFloatRemains(new Models.Dtos.FloatRequest { FloatItemIds = new List<int> { person.FloatItemId } });
            // The value of the last entry is taken, and a null result from the service gives 0.
            var remains = floatRemains?.LastOrDefault().Value ?? 0;
            var preRemains = $"مانده حساب خریدار: {remains.ConvertDecimalToString()}";
            report.Dictionary.Variables["CustomerRemain"].Value = preRemains;

            var newRemain = $"مانده حساب بدون این فاکتور: {(remains - preFactor.FinalPrice).ConvertDecimalToString()}";

            // The balance without this invoice is shown only when positive. Remains 1000 and final
            // price 300 give 700, which is printed, while remains 200 give -100 and the variable
            // is left unset.
            if(remains - preFactor.FinalPrice > decimal.Zero)
            {
                report.Dictionary.Variables["CustomerPureRemain"].Value = newRemain;
            }
        }

        // Each article is copied into a SellFactorArticle inside a SellArticleDto, so the row can
        // use that DTO's UnitPrice and UnitQuantity. Price is parsed back from UnitPrice after
        // stripping commas. Percent is the row discount over TotalPrice, for example 20 / 400
        // gives 0.05, or 0 when TotalPrice is 0.
        var details = preFactor.PreOrder.PreOrderArticles.Select(a => new SellArticleDto
        {
            SellFactorArticle = new TrSellFactorArticles
            {
                Product = a.Product,
                Avarez = a.Avarez,
                Desc = a.Desc,
                Discount = a.Discount,
                FinalPrice = a.FinalPrice,
                Price = a.Price,
                ProductId = a.ProductId,
                Quantity = a.Quantity,
                Row = a.Row,
                ShowPackage = a.ShowPackage,
                Tax = a.Tax,
                TotalPrice = a.TotalPrice,
                Unit = a.Unit,
                UnitId = a.UnitId,
                UserUnit = a.UserUnit,
                UserUnitId = a.UserUnitId
            },
        }).Select(a => new
        {
            Product = a.SellFactorArticle.Product.Name,
            Price = Convert.ToDecimal(a.UnitPrice.Replace(",", "")),
            Quantity = a.UnitQuantity,
            Discount = a.SellFactorArticle.Discount,
            FinalPrice = a.SellFactorArticle.FinalPrice,
            UId = a.SellFactorArticle.Product.UId,
            Tax = a.SellFactorArticle.Tax + a.SellFactorArticle.Avarez,
            Percent = a.SellFactorArticle.TotalPrice == 0 ? decimal.Zero : a.SellFactorArticle.Discount / a.SellFactorArticle.TotalPrice
        }).ToList();

        // The rows are registered under the name Items before the report is rendered and then
        // opened in the WPF viewer.
        report.RegBusinessObject("Items", details);
        report.RenderWithWpf(true);

        report.ShowWithWpf();
    }

    private string GetBox(TrProducts product, decimal quantity)
    {
        if (product.InBoxCount != 0)
        {
            return (quantity / (decimal)product.InBoxCount).StupidFormat();
        }

        return "0";
    }

    private async void Refresh()
    {
        // Reloads unconditionally, unlike OnNavigatedTo, and leaves the loaded flag untouched.
        await GetInitValues();
    }

    /// <summary>
    /// Only marks the screen as not loaded, so the next navigation here reloads.
    /// </summary>
    private void HandleUpdateBuyRequest(int obj)
    {
        loaded = false;
    }

    private void SetRequestTypes(object obj)
    {
        // A null parameter parses as 0, which selects Clear. A non-numeric one makes int.Parse
        // throw, and numbers other than 0, 1 and 2 leave the filter unchanged.
        switch (int.Parse(obj?.ToString() ?? "0"))
        {
            case 0:
                UncompleteRequestType = UncompleteRequestTypes.Clear;
                break;
            case 1:
                UncompleteRequestType = UncompleteRequestTypes.Naqes;
                break;
            case 2:
                UncompleteRequestType = UncompleteRequestTypes.Expired;
                break;
            default:
                break;
        }
    }

    private async void HandleAddRequest(PreOrderDto obj)
    {
        // Only entries with Id 0 or below are taken, and others are ignored. The entry always goes
        // into the master list but into the visible list only while Clear is selected, without
        // checking its expiry or remains.
        if (obj.PreOrder.Id <= 0)
        {
            allUncompletePreOrders.Add(obj);
            if (UncompleteRequestType == UncompleteRequestTypes.Clear)
            {
                UncompleteRequests.Add(obj);
            }
        }
    }

    private void ShowRequestStatus()
    {
        if (UncompleteRequest is null)
        {
            return;
        }

        // Passes the id from the preOrder field behind UncompleteRequest, and the dialog result is
        // ignored.
        var parameters = new DialogParameters
        {
            { "preOrderId", preOrder.PreOrder.Id },
        };
        dialogService.ShowDialog(nameof(PreOrderStatusDView), parameters, r => { });
    }

    private void ConvertToSellFactor()
    {
        if (UncompleteRequest is null)
        {
            return;
        }

        var parameters = new DialogParameters
        {
            { "preOrderId", UncompleteRequest.PreOrder.Id },
            { "preOrderUId", UncompleteRequest.PreOrder.UId }
        };
        // On Yes, the dialog's newArticles and the selected pre-order, read when the callback
        // runs, are passed to SellOrderView. Any other result does nothing.
        dialogService.ShowDialog(nameof(PreOrderItemsDView), parameters, r =>
        {
            if (r.Result == ButtonResult.Yes)
            {
                var newArticles = r.Parameters.GetValue<IEnumerable<TrPreOrderArticles>>("newArticles");

                var navigationParams = new NavigationParameters
                {
                    { "preOrder", UncompleteRequest.PreOrder },
                    { "preOrderArticles", newArticles }
                };

                regionManager.RequestNavigate("ContentRegion", nameof(SellOrderView), navigationParams);
            }
        });
    }

    private void AddRequest()
    {
        // The current user's role must hold the SellPreOrder permission. Otherwise a warning is
        // shown and no navigation happens.
        if (!ConstValues.User.Role.RolePermissions.Any(a => a.Permission.PermissionEnum == PermissionEnums.SellPreOrder))
        {
            dialogService.ShowMessageDialog("هشدار", "شما مجوز لازم برای دسترسی به این بخش را ندارید");
            return;
        }

        regionManager.RequestNavigate("ContentRegion", nameof(AddPreOrderView));
    }

    public enum UncompleteRequestTypes
    {
        Clear,
        Naqes,
        Expired
    }

    public override bool IsRepeat => true;

    /// <summary>
    /// Returning true lets the region reuse this instance, which is why the loaded flag guards
    /// against reloading on every visit.
    /// </summary>
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public async void OnNavigatedTo(NavigationContext navigationContext)
    {
        if (!loaded)
        {
            await GetInitValues();

            loaded = true;
        }
    }

    /// <summary>
    /// Clears and rebuilds all three lists from one service call. Orders where every article has
    /// Remain 0 or below are complete, and the rest go to the master list. An order with no
    /// articles counts as complete, since All is true for an empty set.
    /// </summary>
    private async Task GetInitValues()
    {
        var preOrders = await sellService.GetPreOrders();

        allUncompletePreOrders.Clear();
        UncompleteRequests.Clear();
        CompleteRequests.Clear();

        allUncompletePreOrders.AddRange(preOrders.Where(a => !a.PreOrder.PreOrderArticles.All(x => x.Remain <= 0)));

        // Assigning the filter after the master list is filled runs the setter, which fills
        // UncompleteRequests. Moving this above AddRange would leave the visible list empty.
        UncompleteRequestType = UncompleteRequestTypes.Clear;
        CompleteRequests.AddRange(preOrders.Where(a => a.PreOrder.PreOrderArticles.All(x => x.Remain <= 0)));
    }
}
