/*
 * Runs one of three completion processes inside a Prism dialog, picked by the integer commandType
 * parameter: sell factors (0), productions (1) or warehouse factors (2). OnDialogOpened first
 * loads the category list and the selected Sell, Kala and P_Sell accounts into fields. The three
 * processes and GetProductCatAccountId read those fields, so the loading has to happen before any
 * process starts. Each process merges its input rows by day and by customer or warehouse, fetches
 * average prices for the products involved, and posts one AccDocs per merged group, with UIds
 * counting on from the latest existing one. Progress goes to Logs, and closable turns true only
 * after a process reaches its end.
 */
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models.Dto;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Prism.Events;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    /// <summary>
    /// Dialog view model whose whole job happens in OnDialogOpened. Nothing is read back from the
    /// dialog parameters after that, so the results live only in the services it calls.
    /// </summary>
    internal class CompleteOrdersDViewModel : BindableBase, IDialogAware
    {
        /// <summary>
        /// Starts false and is set to true only as the last step of a completed process. An
        /// exception part-way through leaves it false.
        /// </summary>
        private Boolean closable;
        /// <summary>
        /// Holds the input rows passed under the "sellFactors" key when commandType is 0.
        /// </summary>
        public IEnumerable<TrSellFactors> SellFactors { get; set; }
        /// <summary>
        /// Holds the input rows passed under the "productions" key when commandType is 1.
        /// </summary>
        public IEnumerable<PrProduction> Productions { get; set; }
        /// <summary>
        /// Holds the input rows passed under the "warehouseFactors" key when commandType is 2.
        /// </summary>
        public IEnumerable<TrWarehouseFactors> WarehouseFactors { get; set; }
        /// <summary>
        /// Progress lines shown to the user. Each process clears it and then appends one entry per
        /// stage.
        /// </summary>
        public ObservableCollection<LogModel> Logs { get; set; } = new ObservableCollection<LogModel>();
        /// <summary>
        /// Read from the "commandType" parameter. Only the values 0, 1 and 2 start a process.
        /// </summary>
        int commandType;
        private readonly ISharedAccountService accountService;
        private readonly IProductService productService;
        private readonly IAvgPriceService avgPriceService;
        private readonly ISharedFloatService floatService;
        private readonly ISellService sellService;
        /// <summary>
        /// Credited per product in the sell process, and debited with the credit total in the
        /// warehouse process.
        /// </summary>
        private AccAccounts selectedSellAccount;
        /// <summary>
        /// Credited with each product's cost in the sell and warehouse processes.
        /// </summary>
        private AccAccounts selectedKalaAccount;
        /// <summary>
        /// Account for the P_Sell selection. It receives the final price line, carrying a float
        /// reference, in the sell process.
        /// </summary>
        private AccAccounts sellAccount;
        /// <summary>
        /// Category list loaded on open. GetProductCatAccountId resolves category accounts against
        /// it.
        /// </summary>
        private List<TrCats> cats;
        private readonly ISharedProductionService productionService;

        public CompleteOrdersDViewModel(ISharedAccountService accountService,
                                             IProductService productService, IAvgPriceService avgPriceService,
                                             ISharedFloatService floatService, ISellService sellService,
                                             ISharedProductionService productionService)
        {
            this.accountService = accountService;
            this.productService = productService;
            this.avgPriceService = avgPriceService;
            this.floatService = floatService;
            this.sellService = sellService;
            this.productionService = productionService;
        }

        public string Title => "فرایند تکمیل";

        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Prism calls this before closing. It returns false until a process has finished.
        /// </summary>
        public Boolean CanCloseDialog()
        {
            return closable;
        }

        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// async void, so Prism does not await it. An exception thrown after the first await is not
        /// returned to the caller.
        /// </summary>
        public async void OnDialogOpened(IDialogParameters parameters)
        {
            // Loaded before any process runs because GetProductCatAccountId reads cats and would
            // fail on a null list.
            cats = productService.GetCats().ToList();
            selectedSellAccount = accountService.GetSelectedAccount(SelectedAccountTypes.Sell).Payload;
            selectedKalaAccount = accountService.GetSelectedAccount(SelectedAccountTypes.Kala).Payload;
            sellAccount = accountService.GetSelectedAccount(SelectedAccountTypes.P_Sell).Payload;

            // Any value other than 0, 1 or 2 runs nothing, so closable stays false and the dialog
            // cannot be closed.
            commandType = parameters.GetValue<int>("commandType");
            if (commandType == 0)
            {
                SellFactors = parameters.GetValue<IEnumerable<TrSellFactors>>("sellFactors");
                await StartSellFactorOperation(SellFactors);
            }
            else if (commandType == 1)
            {
                Productions = parameters.GetValue<IEnumerable<PrProduction>>("productions");
                await StartProductionOperation(Productions);
            }
            else if (commandType == 2)
            {
                WarehouseFactors = parameters.GetValue<IEnumerable<TrWarehouseFactors>>("warehouseFactors");
                await StartWarehouseFactorOperation(WarehouseFactors);
            }
        }
        /// <summary>
        /// Merges the given warehouse factors into one per customer per day and prices each article
        /// from average costs. It replaces the original rows with the merged ones and posts one
        /// HavaleAnbar document per merged factor.
        /// </summary>
        private async Task StartWarehouseFactorOperation(IEnumerable<TrWarehouseFactors> warehouseFactors)
        {
            Logs.Clear();
            Logs.Add(new LogModel { Content = "شروع فرایند" });
            Logs.Add(new LogModel { Content = "ادغام حواله های خروج از انبار" });

            // Read here rather than on open because only this process uses it. It is credited in
            // each document's closing line.
            AccAccounts warehouseAccount = accountService.GetSelectedAccount(SelectedAccountTypes.Warehouse).Payload;
            List<TrWarehouseFactors> result = new List<TrWarehouseFactors>();

            // Example: two factors for customer 7 on the same day, one at 09:00 and one at 15:00,
            // end up in a single merged factor. That merged factor keeps the first factor's Date
            // and Time.
            foreach (TrWarehouseFactors item in warehouseFactors)
            {

                // Matching compares only the calendar day, so different times on the same day
                // merge together.
                TrWarehouseFactors? found = result.FirstOrDefault(a => a.Date.Date == item.Date.Date && a.CustomerId == item.CustomerId);
                if (found == null)
                {
                    // A fresh factor carrying the first matching item's customer, float group,
                    // date and time, with HasDoc already set to true.
                    found = new TrWarehouseFactors
                    {
                        CustomerId = item.CustomerId,
                        Date = item.Date,
                        FloatGroupId = item.FloatGroupId,
                        HasDoc = true,
                        Time = item.Time,
                        UserId = ConstValues.User.Id,
                        WarehouseFactorArticles = new List<TrWarehouseFactorArticles>()
                    };
                    result.Add(found);
                }

                // Articles merge by product and warehouse pair. The first article seen for a pair
                // is added as the same object, and later quantities are added onto it. Example: 3
                // and 2 of product 4 in warehouse 1 become one article with quantity 5.
                foreach (TrWarehouseFactorArticles article in item.WarehouseFactorArticles)
                {
                    if (found.WarehouseFactorArticles.Any(a => a.ProductId == article.ProductId && a.WarehouseId == article.WarehouseId))
                        found.WarehouseFactorArticles.First(a => a.ProductId == article.ProductId && a.WarehouseId == article.WarehouseId).Quantity += article.Quantity;
                    else
                        found.WarehouseFactorArticles.Add(article);
                }
            }

            Logs.Add(new LogModel { Content = "دریافت قیمت تمام شده" });

            // Product ids across all merged factors, deduplicated, so that a single average price
            // request covers them.
            var productIds = result.SelectMany(a => a.WarehouseFactorArticles.Select(x => x.ProductId)).Distinct();

            // The result maps a product id to dated average prices. Products absent from the map
            // get a price of zero below.
            Dictionary<int, Dictionary<DateTime, decimal>>? averageRequest = await avgPriceService.GetProductAverages(new AvgPriceRequest() { ProductIds = productIds, });

            foreach (var havale in result)
            {
                List<TrWarehouseFactorArticles> articles = new List<TrWarehouseFactorArticles>();

                foreach (var article in havale.WarehouseFactorArticles)
                {
                    // Stays zero when the product has no averages, or when none of its dates falls
                    // on or before the factor's day.
                    decimal price = default;
                    if (averageRequest.ContainsKey(article.ProductId))
                    {
                        // Only dates up to the factor's day are kept, and of those the one nearest
                        // in time is taken, which is in effect the latest earlier price.
                        // FirstOrDefault on an empty set gives a default pair, whose Value is 0.
                        var closestProduct = averageRequest[article.ProductId].Where(x => x.Key.Date <= havale.Date.Date)
                        .OrderBy(a => Math.Abs((a.Key - havale.Date).Ticks)).FirstOrDefault();
                        price = closestProduct.Value;
                    }
                    // New article objects are built with rows numbered 1, 2, 3 in order. Only ids,
                    // quantity, unit and the found price are carried over.
                    articles.Add(new TrWarehouseFactorArticles
                    {
                        Price = price,
                        ProductId = article.ProductId,
                        Quantity = article.Quantity,
                        Row = articles.Count + 1,
                        UnitId = article.UnitId,
                        WarehouseId = article.WarehouseId
                    });
                }

                // The merged and priced list replaces the articles gathered during merging.
                havale.WarehouseFactorArticles = articles;
            }

            Logs.Add(new LogModel { Content = "بروزرسانی حواله های خروج" });

            // The originals are removed by id before the merged factors are inserted. Between the
            // two calls neither set exists.
            await sellService.RemoveWarehouseFactors(warehouseFactors.Select(a => a.Id));

            // The inserted factors returned here supply the ids referenced by each document below.
            var addedDocs = await sellService.InsertWarehouseFactors(result);

            Logs.Add(new LogModel { Content = "ثبت سند های حواله" });

            // UIds continue from the latest one and grow by one per posted document.
            var uid = accountService.GetLatestDocUId(null) + 1;
            foreach (TrWarehouseFactors? havale in result)
            {

                // One document per merged factor. Its references are the inserted factors with the
                // same day and customer, which gives one reference per merged factor.
                AccDocs dto = new AccDocs
                {
                    Cat = DocCats.HavaleAnbar,
                    UserId = ConstValues.User.Id,
                    CreatedAt = DateTime.Now,
                    Desc = $"حواله انبار {havale.WarehouseFactorArticles.Sum(a => a.FinalPrice)} به {havale.Customer.Name}",
                    DocDate = DateTime.Now,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    UId = uid,
                    User = ConstValues.User,
                    Status = DocStatus.Checked,
                    IsAuto = true,
                    DocReferences = addedDocs.Where(a => a.Date.Date == havale.Date.Date && a.CustomerId == havale.CustomerId).Select(a => new AccDocReferences
                    {
                        DocReferenceType = DocReferenceTypes.WarehouseFactor,
                        WarehouseFactorId = a.Id
                    }).ToList()
                };

                // Row for each line is its position in uc, counted at the moment it is added.
                var uc = new List<AccDocArticles>();
                foreach (var add in havale.WarehouseFactorArticles)
                {
                    // Two lines per article for the same FinalPrice. The first is a credit to the
                    // Kala account, and the second is a debit to the account of the product's
                    // category.
                    uc.Add(new AccDocArticles
                    {
                        Account = selectedKalaAccount,
                        Amount = add.FinalPrice,
                        CreatedAt = DateTime.Now,
                        Desc = $"حواله انبار {add.Quantity} {add.Product.Name} به {havale.Customer.Name}",
                        Row = uc.Count + 1,
                        UserId = ConstValues.User.Id,
                        Type = ArticleNature.Bestankar
                    });
                    // The account comes from the product's category, or from the nearest ancestor
                    // category that has an account.
                    uc.Add(new AccDocArticles
                    {
                        AccountId = GetProductCatAccountId(add.Product.CatId),
                        Amount = add.FinalPrice,
                        CreatedAt = DateTime.Now,
                        Desc = $"حواله انبار  {add.Quantity} {add.Product.Name} به {havale.Customer.Name}",
                        Row = uc.Count + 1,
                        UserId = ConstValues.User.Id,
                        Type = ArticleNature.Bedehkar
                    });
                }

                // The debit uses the sum of the credit lines added so far, which are the
                // per-article Kala credits, so it equals the factor's total FinalPrice.
                uc.Add(new AccDocArticles
                {
                    Account = selectedSellAccount,
                    Amount = uc.Where(a => a.Type == ArticleNature.Bestankar).Sum(a => a.Amount),
                    CreatedAt = DateTime.Now,
                    Desc = $"حواله انبار {havale.WarehouseFactorArticles.Sum(a => a.FinalPrice)} به {havale.Customer.Name}",
                    Row = uc.Count + 1,
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Bedehkar,
                    FloatDocArticles = new List<FloatDocArticles>
                                {
                                    new FloatDocArticles
                                    {
                                        // The factor's own float group is used when set, otherwise
                                        // the first group of type Float. A missing customer gives
                                        // float item 0.
                                        FloatGroupId = havale.FloatGroupId  ?? floatService.GetFloatGroups(FloatTypes.Float).First().Id,
                                        FloatItemId = havale.CustomerId ?? 0
                                    }
                                },
                });
                // The credit sum is taken again before this line is added. Only the Kala lines are
                // credits at that point, so this line gets the same amount as the debit above.
                uc.Add(new AccDocArticles
                {
                    Account = warehouseAccount,
                    Amount = uc.Where(a => a.Type == ArticleNature.Bestankar).Sum(a => a.Amount),
                    CreatedAt = DateTime.Now,
                    Desc = $"فروش {havale.WarehouseFactorArticles.Sum(a => a.FinalPrice)} به {havale.Customer.Name}",
                    Row = uc.Count + 1,
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Bestankar,
                    FloatDocArticles = new List<FloatDocArticles>
                                {
                                    new FloatDocArticles
                                    {
                                        // Unlike the line above, this float reference always uses
                                        // the first group of type Float, whatever the factor's own
                                        // group is.
                                        FloatGroupId = floatService.GetFloatGroups(FloatTypes.Float).First().Id,
                                        FloatItemId = havale.CustomerId ?? 0
                                    }
                                },
                });

                // Lines are attached only after all of them are built, then the document is saved
                // and the UId moves on.
                dto.Children = uc;
                accountService.AddDoc(dto);
                uid++;
            }

            Logs.Add(new LogModel { Content = "عملیات با موفقیت انجام شد" });
            // Set only when every step above has completed, which lets CanCloseDialog return true.
            closable = true;
        }
        /// <summary>
        /// Merges productions by day, product and warehouse, then prices their components from
        /// average costs. It replaces the original rows and posts one Production document per day
        /// and warehouse.
        /// </summary>
        private async Task StartProductionOperation(IEnumerable<PrProduction> productions)
        {
            Logs.Clear();
            Logs.Add(new LogModel { Content = "شروع فرایند" });
            Logs.Add(new LogModel { Content = "در حال ادغام تولیدات" });

            List<PrProduction> result = new List<PrProduction>();

            foreach (PrProduction? item in productions)
            {
                // The key is the calendar day plus product plus warehouse. Example: two runs of
                // product 9 in warehouse 2 on one day merge, and their quantities add up.
                PrProduction? found = result.FirstOrDefault(a => a.Date.Date == item.Date.Date && a.ProductId == item.ProductId && a.WarehouseId == item.WarehouseId);
                if (found == null)
                {
                    // The merged production's Date is truncated to the day, so later day
                    // comparisons on it are exact.
                    found = new PrProduction
                    {
                        Date = item.Date.Date,
                        Desc = "بابت تولید صندوق",
                        ProductId = item.ProductId,
                        IsTemp = false,
                        UserId = ConstValues.User.Id,
                        WarehouseId = item.WarehouseId,
                        ProductionArticles = new List<PrProductionArticles>()
                    };
                    result.Add(found);
                }

                // The merged quantity starts at the type's default and grows by each source
                // quantity. It later divides the total cost.
                found.Quantity += item.Quantity;

                // Components merge by ComponentId only. The first one seen is reused, and later
                // quantities are added onto it.
                foreach (PrProductionArticles? article in item.ProductionArticles)
                {
                    if (found.ProductionArticles.Any(a => a.ComponentId == article.ComponentId))
                        found.ProductionArticles.First(a => a.ComponentId == article.ComponentId).Quantity += article.Quantity;

                    else
                        found.ProductionArticles.Add(article);
                }
            }

            Logs.Add(new LogModel { Content = "دریافت قیمت تمام شده" });

            // Ids of both finished products and components are requested. The pricing below reads
            // only the component entries.
            List<int> allIds = new List<int>();
            allIds.AddRange(result.Select(a => a.ProductId));
            allIds.AddRange(result.SelectMany(a => a.ProductionArticles.Select(x => x.ComponentId)));
            allIds = allIds.Distinct().ToList();

            Dictionary<int, Dictionary<DateTime, decimal>>? averageRequest = await avgPriceService.GetProductAverages(new AvgPriceRequest() { ProductIds = allIds });

            Logs.Add(new LogModel { Content = "ثبت تولیدات جدید" });

            foreach (PrProduction? production in result)
            {
                List<PrProductionArticles> articles = new List<PrProductionArticles>();
                foreach (PrProductionArticles component in production.ProductionArticles)
                {
                    // Zero when the component has no averages dated on or before the production
                    // day.
                    decimal price = decimal.Zero;
                    if (averageRequest.ContainsKey(component.ComponentId))
                    {
                        // Same rule as for warehouse factors: take the nearest average dated on or
                        // before the day, or Value 0 if there is none.
                        KeyValuePair<DateTime, decimal> closestProduct = averageRequest[component.ComponentId].Where(x => x.Key.Date <= production.Date.Date)
                        .OrderBy(a => Math.Abs((a.Key - production.Date).Ticks)).FirstOrDefault();
                        price = closestProduct.Value;
                    }

                    // TotalPrice is unit price times quantity. Example: price 12.5 and quantity 4
                    // give 50.
                    articles.Add(new PrProductionArticles
                    {
                        Price = price,
                        TotalPrice = price * component.Quantity,
                        Quantity = component.Quantity,
                        ComponentId = component.ComponentId,
                        Component = component.Component,
                        Row = articles.Count + 1,
                        WarehouseId = component.WarehouseId,
                    });
                }
                // The production's total is the sum of its component totals.
                production.ProductionArticles = articles;
                production.TotalPrice = production.ProductionArticles.Sum(a => a.TotalPrice);
                // Unit price is total over merged quantity. A merged quantity of zero makes this
                // decimal division throw DivideByZeroException.
                production.Price = production.TotalPrice / production.Quantity;
            }


            var resultsToInsert = result.ToList();

            // The originals are removed before the merged ones are inserted. Insert returns the
            // saved productions used for references.
            await productionService.RemoveProductions(productions.Select(a => a.Id));
            var addedDocs = await productionService.InsertProductions(resultsToInsert, true);

            Logs.Add(new LogModel { Content = "ثبت سند" });

            // UIds continue from the latest one, one per posted document.
            var uid = accountService.GetLatestDocUId(null) + 1;
            // Merged productions are grouped again by day and warehouse only, so one document can
            // cover several products.
            foreach (var group in result.GroupBy(a => new { a.Date.Date, a.WarehouseId }).Select(x => x.ToList()))
            {
                AccDocs dto = new AccDocs
                {
                    Cat = DocCats.Production,
                    Desc = $"بابت تولید تاریخ {group.First().Date.ConvertMiladiToShamsi("yyyy/MM/dd")} انبار {group.First().Warehouse.Name}",
                    DocDate = group.First().Date,
                    IsAuto = true,
                    SaleMaliId = ConstValues.SaleMali.Id,
                    Status = DocStatus.Checked,
                    UserId = ConstValues.User.Id,
                    UId = uid,
                    DocReferences = addedDocs.Where(a => a.Date.Date == group.First().Date.Date && a.WarehouseId == group.First().WarehouseId).Select(a => new AccDocReferences
                    {
                        DocReferenceType = DocReferenceTypes.Production,
                        ProductionId = a.Id
                    }).ToList()
                };


                // Row for each line is its position in articles at the time it is added.
                List<AccDocArticles> articles = new List<AccDocArticles>();

                foreach (var production in group)
                {
                    // Each production adds a credit of its total to its product's category
                    // account.
                    articles.Add(new AccDocArticles
                    {
                        AccountId = GetProductCatAccountId(production.Product.CatId),
                        Amount = production.TotalPrice,
                        Row = articles.Count + 1,
                        UserId = ConstValues.User.Id,
                        Type = ArticleNature.Bestankar,
                        Desc = $"بابت تولید {production.Quantity} عدد {production.Product.Name} برای {production.Warehouse.Name}"
                    });
                    // Each component then adds a debit of its total to its own category account.
                    // The production's credit equals the sum of these debits.
                    foreach (var component in production.ProductionArticles)
                    {
                        articles.Add(new AccDocArticles
                        {
                            AccountId = GetProductCatAccountId(component.Component.CatId),
                            Amount = component.TotalPrice,
                            Desc = $"بابت کالای جزء {component.Component.Name}",
                            Row = articles.Count + 1,
                            Type = ArticleNature.Bedehkar,
                            UserId = ConstValues.User.Id,
                        });
                    }
                }

                dto.Children = articles;

                // Saved document by document, with the UId moving to the next value after each
                // save.
                accountService.AddDoc(dto);
                uid++;
            }

            Logs.Add(new LogModel { Content = "عملیات با موفقیت انجام شد" });
            closable = true;
        }
        /// <summary>
        /// Groups sell factors by day and customer into one HesabKharid document each, costs the
        /// sold products from average prices, posts the documents and then marks the factors
        /// through UpdateHasDocStatus.
        /// </summary>
        private async Task StartSellFactorOperation(IEnumerable<TrSellFactors> sellFactors)
        {
            Logs.Clear();
            Logs.Add(new LogModel { Content = " شروع فرایند ثبت فاکتورهای فروش" });
            Logs.Add(new LogModel { Content = " دریافت فاکتورهای فروش" });
            // The full product list, used for product names and category ids. A product id missing
            // from it makes First throw.
            var allProducts = await productService.GetProducts();
            List<DocItemDto> docs = new List<DocItemDto>();

            // The latest UId. It is pre-incremented for each document, so the first new one gets
            // latest plus one.
            var docUId = accountService.GetLatestDocUId(null);
            foreach (TrSellFactors? sellFactor in sellFactors)
            {
                // DocDate is set to the factor's date without its time, so this compares calendar
                // days. FloatId holds the customer id.
                DocItemDto? foundDoc = docs.FirstOrDefault(a => a.Doc.DocDate == sellFactor.Date.Date && a.FloatId == sellFactor.CustomerId);
                if (foundDoc == null)
                {
                    foundDoc = new DocItemDto
                    {
                        Doc = new AccDocs
                        {
                            Cat = DocCats.HesabKharid,
                            DocDate = sellFactor.Date.Date,
                            Desc = "بابت بستن حساب فروش صندوق شخص " + sellFactor.Customer.Name + " در تاریخ " + sellFactor.Date.ToShortDateString(),
                            IsAuto = true,
                            SaleMaliId = ConstValues.SaleMali.Id,
                            UserId = ConstValues.User.Id,
                            Children = new List<AccDocArticles>()
                        },
                        FloatId = sellFactor.CustomerId,
                        FloatGroupId = sellFactor.FloatGroupId
                    };
                    docs.Add(foundDoc);
                }

                // Discount, TotalPrice and FinalPrice add up across every factor that falls in the
                // same group.
                foundDoc.Discount += sellFactor.Articles.Sum(a => a.Discount);
                foundDoc.TotalPrice += sellFactor.Articles.Sum(a => a.TotalPrice);
                foundDoc.FinalPrice += sellFactor.Articles.Sum(a => a.FinalPrice);

                // Products merge by id within a group. The entry keeps the date and time of the
                // first factor that contained the product.
                foreach (TrSellFactorArticles? article in sellFactor.Articles)
                {
                    // Example: 2 and 3 units of product 5 in two factors of one group become one
                    // entry with quantity 5.
                    ProductAvgPriceDto? found = foundDoc.Products.FirstOrDefault(a => a.ProductId == article.ProductId);
                    if (found == null)
                        foundDoc.Products.Add(new ProductAvgPriceDto
                        {
                            ProductId = article.ProductId,
                            Date = sellFactor.Date,
                            Time = sellFactor.Time,
                            TransactionType = TransactionTypes.SellFactor,
                            Quantity = article.Quantity
                        });
                    else
                        found.Quantity += article.Quantity;
                }
            }

            Logs.Add(new LogModel { Content = " محاسبه قیمت تمام شده" });

            Dictionary<int, Dictionary<DateTime, decimal>>? averageRequest = await avgPriceService.GetProductAverages(new AvgPriceRequest()
            {
                ProductIds = docs.SelectMany(x => x.Products.Select(a => a.ProductId)).Distinct(),
            });

            Logs.Add(new LogModel { Content = " ساخت و ثبت سند" });

            foreach (DocItemDto docItem in docs)
            {
                List<AccDocArticles> articles = new List<AccDocArticles>();
                foreach (ProductAvgPriceDto product in docItem.Products)
                {
                    // Cost is the nearest average to the document day times quantity. Unlike the
                    // other processes there is no date cutoff, so a later average can be used.
                    // Unknown products cost zero.
                    articles.Add(new AccDocArticles
                    {
                        Account = selectedKalaAccount,
                        Amount = averageRequest.ContainsKey(product.ProductId) ?
                        averageRequest[product.ProductId]
                            .OrderBy(x => Math.Abs((x.Key - docItem.Doc.DocDate).Ticks)).FirstOrDefault()
                            .Value * product.Quantity
                            : decimal.Zero,

                        Desc = " بابت بستن حساب صندوق برای کالای " + allProducts.First(x => x.Id == product.ProductId).Name,
                        UserId = ConstValues.User.Id,
                        Type = ArticleNature.Bestankar
                    });
                    // The same amount as the Kala credit just above, debited to the product's
                    // category account.
                    articles.Add(new AccDocArticles
                    {
                        AccountId = GetProductCatAccountId(allProducts.First(c => c.Id == product.ProductId).CatId),
                        Amount = averageRequest.ContainsKey(product.ProductId) ?
                        averageRequest[product.ProductId].OrderBy(x => Math.Abs((x.Key - docItem.Doc.DocDate).Ticks))
                            .FirstOrDefault()
                            .Value * product.Quantity
                        : decimal.Zero,
                        Desc = "بابت بستن حساب صندوق ",
                        UserId = ConstValues.User.Id,
                        Type = ArticleNature.Bedehkar
                    });
                }

                // A discount line is added only when the group's discount total is above zero.
                if (docItem.Discount > decimal.Zero)
                    articles.Add(new AccDocArticles
                    {
                        Account = accountService.GetSelectedAccount(SelectedAccountTypes.Discount).Payload,
                        Amount = docItem.Discount,
                        CreatedAt = DateTime.Now,
                        Desc = "تخفیف فاکتور فروش",
                        Type = ArticleNature.Bestankar,
                        UserId = ConstValues.User.Id
                    });
                // Debited with the group's summed TotalPrice.
                articles.Add(new AccDocArticles
                {
                    Account = selectedSellAccount,
                    Amount = docItem.TotalPrice,
                    Desc = "فروش  به ",
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Bedehkar
                });
                // Credited with the summed FinalPrice, with a float reference to the customer.
                articles.Add(new AccDocArticles
                {
                    Account = sellAccount,

                    FloatDocArticles = new List<FloatDocArticles>
                    {
                        new FloatDocArticles
                        {
                            // The group's float group, taken from its first factor, is used when
                            // set, otherwise the first group of type Float.
                            FloatGroupId = docItem.FloatGroupId ?? floatService.GetFloatGroups(FloatTypes.Float).First().Id,
                            FloatItemId = docItem.FloatId
                        }
                    },
                    Amount = docItem.FinalPrice,
                    CreatedAt = DateTime.Now,
                    Desc = docItem.Doc.Desc ?? "",
                    UserId = ConstValues.User.Id,
                    Type = ArticleNature.Bestankar
                });

                // Rows are numbered after all lines exist, in the order they were added, starting
                // at 1.
                int row = 0;
                articles.ForEach(a => a.Row = ++row);

                docItem.Doc.Children = articles;

                docItem.Doc.UId = ++docUId;
                // References every input sell factor whose day and customer match this group.
                docItem.Doc.DocReferences = sellFactors
                    .Where(s => docItem.Doc.DocDate == s.Date.Date && docItem.FloatId == s.CustomerId)
                    .Select(s => new AccDocReferences
                    {
                        SellFactorId = s.Id,
                        DocReferenceType = DocReferenceTypes.SellFactor,
                    }).ToList();
                accountService.AddDoc(docItem.Doc);
            }
            Logs.Add(new LogModel { Content = " بروز رسانی فاکتورهای فروش" });

            // Runs once, after every document has been saved, and covers all input factor ids.
            await sellService.UpdateHasDocStatus(sellFactors.Select(a => a.Id));

            Logs.Add(new LogModel { Content = " فرایند با موفقیت انجام شد" });
            closable = true;
        }

        /// <summary>
        /// Returns the category's related account id, walking up through parent categories until
        /// one has a positive id. Example: category 5 has no account and its parent 2 has 40, so
        /// the result is 40.
        /// </summary>
        private int GetProductCatAccountId(int catId)
        {
            // Single throws when no category, or more than one, has this id.
            var found = cats.Single(a => a.Id == catId);

            // A missing or non-positive id moves to the parent. A root category without an account
            // makes ParentCatId.Value throw.
            if (!found.RelatedAccountId.HasValue || found.RelatedAccountId <= 0)
                return GetProductCatAccountId(found.ParentCatId.Value);

            return found.RelatedAccountId.Value;
        }
    }
}
