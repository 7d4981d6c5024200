/*
 * Dialog that imports one day's online shop orders for a warehouse as temporary retail sell
 * factors. Opening the dialog stores the warehouse id and loads that warehouse's external product
 * relations. Submit parses the date, reads the external order ids already saved, gets a JWT, and
 * fetches the day's orders for the warehouse's domain and slug. Orders not yet imported become
 * sell factors through GetSellFactors. GetProductions then builds production records for their
 * retail articles from the product navigation objects, and both lists are saved. Progress and
 * errors go to Logs.
 */
using Velviria.Models.Enums.Solratix;
using Velviria.Libs.Core.Events;
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Base;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using RestSharp;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Velviria.Modules.Trade.Main.ViewModels;

internal class ExternalFactorsDViewModel : BindableBase, IDialogAware
{
    private int warehouseId;
    private bool isBusy;
    private RestClient client;
    private readonly ISellService sellService;
    private readonly ISharedProductionService productionService;
    /// <summary>
    /// Filled asynchronously in OnDialogOpened. GetProduct reads it, so Submit depends on that load
    /// having finished.
    /// </summary>
    List<TrProductRelations> relations;
    /// <summary>
    /// Order ids already stored as external factors for the chosen date, used to skip orders that
    /// are already saved.
    /// </summary>
    List<int> externals;
    public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }
    private string date = DateTime.Now.ToShortDateString();
    public string Date { get => date; set => SetProperty(ref date, value); }
    public DelegateCommand SubmitCommand { get; set; }
    public ObservableCollection<string> Logs { get; set; } = new();
    public ExternalFactorsDViewModel(ISellService sellService, ISharedProductionService productionService)
    {
        // The base URL comes from the ExternalShopAddress app setting, with a built-in default
        // when the key is missing.
        RestClientOptions options = new RestClientOptions(System.Configuration.ConfigurationManager.AppSettings["ExternalShopAddress"] ?? "https://api.reval.me") { MaxTimeout = -1 };
        client = new(options);

        SubmitCommand = new(Submit);
        this.sellService = sellService;
        this.productionService = productionService;
    }

    /// <summary>
    /// Any failure between deserializing and saving is caught and its message added to Logs, and
    /// the dialog stays open. Failures in the earlier awaited calls are outside that try block.
    /// </summary>
    private async void Submit()
    {
        IsBusy = true;
        Logs.Clear();
        Logs.Add("در حال دریافت لیست فاکتور از سرور ویترین");
        DateTime date;
        try
        {
            date = PersianDateTime.Parse(Date).ToDateTime();
        }
        catch
        {
            Logs.Add("فرمت تاریخ بدرستی انتخاب نشده است");
            IsBusy = false;
            return;
        }

        externals = await sellService.GetExternalFactors(date);
        Logs.Add("در حال دریافت توکن از ویترین");
        string token = await GetToken();
        var strDate = date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        // The date string fills both from_date and to_date, so one calendar day is requested,
        // capped at 200 orders on one page.
        var request = new RestRequest($"/api/v2/shopping-orders/by-business-site-domain/integrations/?domain={GetSpecs(warehouseId).domain}&slug={GetSpecs(warehouseId).slug}&from_date={strDate}&to_date={strDate}&page_size=200", Method.Get);
        request.AddHeader("Authorization", "Bearer " + token);
        var response = await client.ExecuteAsync(request);
        try
        {
            var vitrinDto = JsonConvert.DeserializeObject<VitrinDto>(response.Content);
            Logs.Add($"تعداد {vitrinDto.Data.Count} فاکتور یافت شد");
            // OrderId is parsed as an int. A non-numeric id throws, and the catch below logs it.
            var items = vitrinDto.Data.Where(a => !externals.Contains(int.Parse(a.OrderId))).ToList();
            var factors = GetSellFactors(items);
            Logs.Add($"{factors.Count} فاکتور در حال ثبت هستند");
            var productions = GetProductions(factors);
            Logs.Add($"{productions.Count} تولید در حال ثبت هستند");
            
            // Product references are cleared only after GetProductions has run, because that
            // method reads ProductType and ProductComponents through them.
            factors.ForEach(a => a.Articles.ToList().ForEach(x => x.Product = null));
            sellService.InsertSellFactors(factors);
            Logs.Add($"{factors.Count} فاکتور ثبت شد");
            productionService.InsertProductionsSync(productions);
            Logs.Add($"{productions.Count} تولید ثبت شد");
            // Waits one second, then raises RequestClose with Yes.
            await Task.Delay(1000);
            RequestClose(new DialogResult(ButtonResult.Yes));
        }
        catch (Exception ex)
        {
            Logs.Add(ex.Message);
        }

        IsBusy = false;
    }

    /// <summary>
    /// Builds one temporary production for each article whose product is Retail. Each component of
    /// that product becomes one production article, with the component's quantity and rows numbered
    /// from 1. Example: a retail article whose product has 3 components gives one production with
    /// rows 1, 2 and 3. Every production gets the UId value read once before the loop.
    /// </summary>
    private List<PrProduction> GetProductions(List<TrSellFactors> factors)
    {
        List<PrProduction> result = new();
        var latestUId = productionService.GetLatestProductionUId();

        factors.ForEach(a =>
        {
            a.Articles.ToList().ForEach(x =>
            {
                if (x.Product.ProductType == ProductTypes.Retail)
                {
                    PrProduction production = new PrProduction
                    {
                        WarehouseId = x.WarehouseId,
                        Date = a.Date,
                        IsTemp = true,
                        ProductId = x.ProductId,
                        ProductionReason = ProductionReasons.Retail,
                        Quantity = x.Quantity,
                        Time = a.Date.TimeOfDay,
                        UserId = a.UserId,
                        UId = latestUId,
                        SaleMaliId = ConstValues.SaleMali.Id,
                    };

                    List<PrProductionArticles> articles = new();
                    x.Product.ProductComponents.ToList().ForEach(z =>
                    {
                        articles.Add(new()
                        {
                            ComponentId = z.ComponentId,
                            Quantity = z.Quantity,
                            Row = articles.Count + 1,
                            WarehouseId = x.WarehouseId
                        });
                    });

                    production.ProductionArticles = articles;

                    result.Add(production);
                }
            });
        });

        return result;
    }

    /// <summary>
    /// Maps each order to one cash, temporary, Vitrin-type sell factor. Order items whose product
    /// has no matching relation are left out. Row numbers are taken from the count of articles
    /// added so far, so skipped items leave no gaps. Example: DiscountedPrice 50000 and Amount 2
    /// give Price 50000 and TotalPrice = FinalPrice = 100000. The order's TotalDiscountAmount
    /// becomes the factor Discount.
    /// </summary>
    private List<TrSellFactors> GetSellFactors(List<VitrinDataDto> data)
    {
        List<TrSellFactors> result = new();
        var latestFactorUId = sellService.GetLatestSellFactorUId();
        data.ForEach(a =>
        {
            List<TrSellFactorArticles> articles = new();
            a.Items.ForEach(x =>
            {
                var des = GetProduct(x.ProductId);
                // When no relation matches, Item1 is null, the comparison is false, and the item
                // is dropped.
                if(des.Item1?.Id > 0)
                    articles.Add(new()
                    {
                         Price = x.DiscountedPrice,
                         Quantity = x.Amount,
                         TotalPrice = x.DiscountedPrice * x.Amount,
                         FinalPrice = x.DiscountedPrice * x.Amount,
                         ProductId = des.Item1.Id,
                         Row = articles.Count + 1,
                         WarehouseId = warehouseId,
                         UnitId = des.Item2,
                         UserUnitId = des.Item2,
                         Product = des.Item1,
                    });
            });

            // Every factor gets the UId value read once before the loop. The customer and float
            // group come from the current user's cashier settings.
            TrSellFactors factor = new()
            {
                CheckoutType = CheckoutTypes.Cash,
                CustomerId = GetCustomerId(warehouseId),
                UserId = ConstValues.User.Id,
                UId = latestFactorUId,
                Status = SellFactorStatuses.Temporary,
                OuterType = SellFactorOuterTypes.Vitrin,
                FloatGroupId = ConstValues.User.UserCashierSettings.ShobePersonGroupId,
                FactorType = FactorTypes.Sell,
                Desc = "دریافت از ویترین",
                Discount = a.TotalDiscountAmount,
                ExternalFactor = new()
                {
                    ExternalId = int.Parse(a.OrderId)
                },
                FactorReason = FactorReasons.Retail,
                Articles = articles
            };
            result.Add(factor);
        });

        return result;
    }

    /// <summary>
    /// Finds the relation whose ThirdPartyProductId equals the shop's product id and returns that
    /// product with its BaseUnitId. When none matches it returns (null, 0).
    /// </summary>
    private (TrProducts, int) GetProduct(int productId)
    {
        var product = relations.FirstOrDefault(a => a.ThirdPartyProductId == productId);
        if (product is not null)
            return (product.Product, product.Product.BaseUnitId);

        return (null, 0);
    }

    private int GetCustomerId(int warehouseId)
    {
        // Throws when the user's cashier settings have no ShobePersonId. That exception escapes
        // GetSellFactors and is logged by Submit.
        return ConstValues.User.UserCashierSettings.ShobePersonId ?? throw new Exception("shobe person id not found!");
    }

    /// <summary>
    /// Posts the credentials from app settings as multipart form data and reads data.access from
    /// the JSON reply. It returns null if the request or parsing throws.
    /// </summary>
    private async Task<string> GetToken()
    {
        var request = new RestRequest("/api/v2/jwt/", Method.Post);
        request.AlwaysMultipartFormData = true;
        request.AddParameter("username", System.Configuration.ConfigurationManager.AppSettings["ExternalShopUser"]);
        request.AddParameter("password", System.Configuration.ConfigurationManager.AppSettings["ExternalShopPassword"]);
        try
        {
            var response = await client.ExecuteAsync(request);
            return JObject.Parse(response.Content)["data"]["access"].ToString();
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Each listed warehouse id maps to a domain and slug pair for the order query. Any other id
    /// gives two empty strings.
    /// </summary>
    private (string domain, string slug) GetSpecs(int warehouseId)
    {
        switch (warehouseId)
        {
            case 18:
                return ("shop-branch-a", "SLUG_PLACEHOLDER_A");
            case 14:
                return ("shop-branch-b", "SLUG_PLACEHOLDER_B");
            case 6:
                return ("shop-branch-c", "SLUG_PLACEHOLDER_C");
            case 3:
                return ("shop-branch-d", "SLUG_PLACEHOLDER_D");
            case 5:
                return ("shop-branch-e", "SLUG_PLACEHOLDER_E");
            case 4:
                return ("shop-branch-f", "SLUG_PLACEHOLDER_F");
            case 13:
                return ("shop-branch-g", "SLUG_PLACEHOLDER_G");
            case 16:
                return ("shop-branch-h", "SLUG_PLACEHOLDER_H");
            case 2:
                return ("shop-branch-i", "SLUG_PLACEHOLDER_I");
            default:
                return ("", "");
        }
    }

    public string Title => "دریافت فاکتورهای خارجی";
    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public async void OnDialogOpened(IDialogParameters parameters)
    {
        // warehouseId must be passed by the caller under the key "warehouseId". Submit uses it for
        // the shop query, the article warehouse and GetSpecs.
        warehouseId = parameters.GetValue<int>("warehouseId");
        relations = await sellService.GetExternalProductRelations(warehouseId);
    }
}
