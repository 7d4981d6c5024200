/*
 * Provides the trade module's service layer over an ITradeRepository. It covers sell, service and
 * warehouse factors, warehouse transfers, pre-orders, marketers, cashier daily reports, tax
 * factors and POS devices. Most members pass straight through to the repository. The few that do
 * real work prepare entities before saving (clearing navigation references, assigning UIds or
 * prices, renumbering factors) or build reports by merging repository results with float remains
 * and account remains. Back-of-sell changes are also posted to accounting: CreateBackOfSell and
 * UpdateBackOfSell build AccDocs through GetBackOfSellDocArticles using the account, product,
 * average-price and float services.
 */
namespace Velviria.Modules.Trade.Data.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Velviria.Libs.Data;
    using Velviria.Libs.Data.Shared.Services.Account.Contracts;
    using Velviria.Libs.Data.Shared.Services.Float.Contracts;
    using Velviria.Models.Dtos;
    using Velviria.Models.Dtos.Accountant;
    using Velviria.Models.Dtos.Trade;
    using Velviria.Models.Entities;
    using Velviria.Models.Enums.Entities;
    using Velviria.Modules.Trade.Data.Models;
    using Velviria.Modules.Trade.Data.Models.Dto;
    using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;
    using BackOfSellDto = Velviria.Modules.Trade.Data.Models.Dto.BackOfSellDto;
    using Velviria.Modules.Trade.Data.Repository.Contracts;
    using Velviria.Modules.Trade.Data.Service.Contracts;
    using Mapster;

    /// <inheritdoc />
    public class SellService : ISellService
    {
        /// <summary>
        /// Injected collaborators. All persistence goes through tradeRepository; the other four
        /// services are used only by the report builders and the back-of-sell accounting code.
        /// </summary>
        private readonly ITradeRepository tradeRepository;
        private readonly IProductService productService;
        private readonly IAvgPriceService avgPriceService;
        private readonly ISharedAccountService accountService;
        private readonly ISharedFloatService floatService;

        /// <summary>
        /// Stores the five dependencies as given, with no null checks; a missing service only fails
        /// when a method that uses it runs.
        /// </summary>
        public SellService(ITradeRepository tradeRepository, IProductService productService, IAvgPriceService avgPriceService, ISharedAccountService accountService, ISharedFloatService floatService)
        {
            this.tradeRepository = tradeRepository;
            this.productService = productService;
            this.avgPriceService = avgPriceService;
            this.accountService = accountService;
            this.floatService = floatService;
        }

        /// <summary>
        /// Passes the factor ids to the repository unchanged; this service does no filtering or
        /// validation of them.
        /// </summary>
        public void RemoveFactorsFromTax(IEnumerable<int> factorIds)
        {
            this.tradeRepository.RemoveFactorsFromTax(factorIds);
        }

        /// <summary>
        /// Same pass-through as RemoveFactorsFromTax, but for service factors.
        /// </summary>
        public void RemoveServiceFactorsFromTax(IEnumerable<int> factorIds)
        {
            this.tradeRepository.RemoveServiceFactorsFromTax(factorIds);
        }

        /// <summary>
        /// Counts back-of-sell records matching the same request type the sell factor lists use, so
        /// paging over back-of-sells can reuse one filter object.
        /// </summary>
        public int GetAllBackSellCount(SellFactorFindRequest request)
        {
            return this.tradeRepository.GetAllBackSellCount(request);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<SellFactorDto>> GetAllSellFactors(SellFactorFindRequest request)
        {
            return await this.tradeRepository.GetSellFactors(request);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<SellListDto>> GetSellFactorList(SellFactorFindRequest request)
        {
            return await this.tradeRepository.GetSellFactorList(request);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<ServiceFactorDto>> GetAllServiceFactors(SellFactorFindRequest request)
        {
            return await this.tradeRepository.GetServiceFactors(request);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<SellFactorDto>> GetTaxSellFactors(TaxFactorFindRequest request)
        {
            return await this.tradeRepository.GetTaxSellFactors(request);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<ServiceFactorDto>> GetTaxServiceFactors(TaxFactorFindRequest request)
        {
            return await this.tradeRepository.GetTaxServiceFactors(request);
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<WarehouseFactorDto>> GetAllWarehouseFactors(SellFactorFindRequest request)
        {
            return await this.tradeRepository.GetWarehouseFactors(request);
        }

        /// <inheritdoc/>
        public int GetLatestSellFactorUId()
        {
            return this.tradeRepository.GetLatestSellFactorUId();
        }

        /// <summary>
        /// Returns whatever the repository reports as the latest service factor UId; callers that
        /// need the next number add to it themselves.
        /// </summary>
        public int GetLatestServiceFactorUId()
        {
            return this.tradeRepository.GetLatestServiceFactorUId();
        }

        /// <inheritdoc/>
        public int GetLatestWarehouseFactorUId()
        {
            return this.tradeRepository.GetLatestWarehouseFactorUId();
        }

        /// <inheritdoc />
        public async Task<TrSellFactors> InsertSellFactor(TrSellFactors sellFactor)
        {
            // in jash barname khamati ast, ta zamani ke ba mozuei kolan aber
            // nashodim, article ha ra null kardim dar insert
            sellFactor.Articles.ToList().ForEach(a => { a.Product = null; a.Unit = null; a.Warehouse = null; });
            return await this.tradeRepository.InsertSellFactor(sellFactor);
        }

        /// <inheritdoc />
        public async Task<TrServiceFactors> InsertServiceFactor(TrServiceFactors serviceFactor)
        {
            // Clears each article's Service reference before the insert, as InsertSellFactor does
            // for product, unit and warehouse. ToList copies only the references, so the clearing
            // reaches the articles held by the factor itself.
            serviceFactor.ServiceFactorArticles.ToList().ForEach(a => { a.Service = null; });
            return await this.tradeRepository.InsertServiceFactor(serviceFactor);
        }

        /// <inheritdoc />
        public async Task<TrWarehouseFactors> InsertWarehouseFactor(TrWarehouseFactors warehouseFactor)
        {
            // Unlike the sell and service inserts, this passes the warehouse factor through with
            // its article references left in place.
            return await this.tradeRepository.InsertWarehouseFactor(warehouseFactor);
        }

        /// <inheritdoc />
        public void RemoveSellFactor(TrSellFactors sellFactor)
        {
            // Soft delete: sets the flag and saves through the ordinary update path, so the row
            // stays in the store.
            sellFactor.IsDeleted = true;
            this.tradeRepository.UpdateSellFactor(sellFactor);
        }

        /// <inheritdoc />
        public void RemoveWarehouseFactor(TrWarehouseFactors warehouseFactor)
        {
            // Soft delete for warehouse factors, done the same way as RemoveSellFactor.
            warehouseFactor.IsDeleted = true;
            this.tradeRepository.UpdateWarehouseFactor(warehouseFactor);
        }

        /// <inheritdoc />
        public TrSellFactors UpdateSellFactor(TrSellFactors editedFactor)
        {
            return this.tradeRepository.UpdateSellFactor(editedFactor);
        }

        /// <inheritdoc />
        public TrServiceFactors UpdateServiceFactor(TrServiceFactors editedFactor)
        {
            return this.tradeRepository.UpdateServiceFactor(editedFactor);
        }

        /// <inheritdoc />
        public TrWarehouseFactors UpdateWarehouseFactor(TrWarehouseFactors editedFactor)
        {
            return this.tradeRepository.UpdateWarehouseFactor(editedFactor);
        }

        /// <inheritdoc />
        public async Task<SellFactorDto> GetSellFactorByUId(int sellFactorUId)
        {
            return await this.tradeRepository.GetSellFactorByUId(sellFactorUId);
        }

        /// <inheritdoc />
        public async Task<TrSellFactors> InsertSimpleSellFactor(TrSellFactors sellFactor)
        {
            // Uses the same repository insert as InsertSellFactor but leaves the articles'
            // Product, Unit and Warehouse references untouched.
            return await this.tradeRepository.InsertSellFactor(sellFactor);
        }

        /// <inheritdoc />
        public async Task<TrWarehouseFactors> InsertSimpleWarehouseFactor(TrWarehouseFactors warehouseFactor)
        {
            return await this.tradeRepository.InsertWarehouseFactor(warehouseFactor);
        }

        /// <inheritdoc />
        public async Task UpdateHasDocStatus(IEnumerable<int> enumerable)
        {
            // Delegates to the repository's sell-factor status update for the given factor ids.
            await this.tradeRepository.UpdateSellFactorStatus(enumerable);
        }

        /// <inheritdoc />
        public async Task RemoveWarehouseFactors(IEnumerable<int> enumerable)
        {
            await this.tradeRepository.RemoveWarehouseFactors(enumerable);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TrWarehouseFactors>> InsertWarehouseFactors(List<TrWarehouseFactors> result)
        {
            // The first factor receives exactly the value returned by GetLatestWarehouseFactorUId,
            // because the increment is postfix. Each later factor gets one more: if the call
            // returns 40, three factors get UIds 40, 41 and 42, in list order.
            var newUId = this.GetLatestWarehouseFactorUId();
            result.ForEach(a => a.UId = newUId++);

            return await this.tradeRepository.InsertWarehouseFactors(result);
        }

        /// <inheritdoc />
        public int GetLatestWarehouseTransferUId()
        {
            return this.tradeRepository.GetLatestWarehouseTransferUId();
        }

        /// <inheritdoc />
        public async Task<TrWarehouseTransfers> AddWarehouseTransfer(TrWarehouseTransfers factor, Dictionary<int, double> avgPrices)
        {
            // Prices each transfer article from the supplied average-price map, keyed by product
            // id. A product missing from the map gets a price of zero. Convert.ToDecimal throws
            // OverflowException for a double outside decimal's range.
            var items = factor.TransferArticles.ToList();
            items.ForEach(a =>
            {
                a.Price = avgPrices.ContainsKey(a.ProductId) ? Convert.ToDecimal(avgPrices[a.ProductId]) : decimal.Zero;
            });

            // Assigns the list back to the factor, so TransferArticles is a List when the
            // repository insert runs.
            factor.TransferArticles = items;

            return await this.tradeRepository.InsertWarehouseTransfer(factor);
        }

        /// <inheritdoc />
        public async Task<List<WarehouseTransferDto>> GetAllWarehouseTransfers(SellFactorFindRequest sellFactorFindRequest)
        {
            return await this.tradeRepository.GetWarehouseTransfers(sellFactorFindRequest);
        }

        /// <inheritdoc />
        public void RemoveWarehouseTransfer(TrWarehouseTransfers warehouseTransfer)
        {
            // Removal is delegated in full; unlike sell and warehouse factors, no IsDeleted flag
            // is set here.
            this.tradeRepository.RemoveWarehouseTransfer(warehouseTransfer);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TrSellFactorArticles>> GetSellFactorArticles(int factorUId)
        {
            return await this.tradeRepository.GetSellFactorArticles(factorUId);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<SellFactorDto>> GetCashierSellFactors(int? userId, DateTime date)
        {
            // A null userId is passed through unchanged; how it filters is decided in the
            // repository.
            return await this.tradeRepository.GetCashierSellFactors(userId, date);
        }

        /// <inheritdoc />
        public async Task<TrPreOrders> InsertPreOrder(TrPreOrders request)
        {
            return await this.tradeRepository.InsertPreOrder(request);
        }

        /// <inheritdoc />
        public async Task<int> GetLatestPreOrderUId()
        {
            return await this.tradeRepository.GetLatestPreOrderUId();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<PreOrderDto>> GetPreOrders()
        {
            return await this.tradeRepository.GetPreOrders();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<PreOrderResultDto>> GetPreOrderResults(int preOrderId)
        {
            return await this.tradeRepository.GetPreOrderResults(preOrderId);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TrPreOrderArticles>> GetPreOrderArticles(int preOrderId)
        {
            return await this.tradeRepository.GetPreOrderArticles(preOrderId);
        }

        /// <inheritdoc />
        public async Task SetPreOrderResults(List<TrPreOrderResults> preOrderResults, List<TrPreOrderArticles> updatedArticles)
        {
            // Results are inserted before the articles are updated, as two separate awaited calls
            // with no transaction here. If the second call fails, the inserted results stay saved.
            await this.tradeRepository.InsertPreOrderResults(preOrderResults);
            await this.tradeRepository.UpdatePreOrderArticles(updatedArticles);
        }

        /// <inheritdoc />
        public int GetLatestCashNumber(int customerId)
        {
            // Per-customer cash number lookup, taken straight from the repository.
            return this.tradeRepository.GetLatestCashNumber(customerId);
        }

        /// <inheritdoc />
        public int GetAllSellFactorsCount(SellFactorFindRequest request)
        {
            return this.tradeRepository.GetAllSellFactorsCount(request);
        }

        /// <inheritdoc />
        public int GetAllServiceFactorsCount(SellFactorFindRequest request)
        {
            // The count counterpart of GetAllServiceFactors, using the same request shape so list
            // and count stay in step.
            return this.tradeRepository.GetServiceFactorsCount(request);
        }

        /// <inheritdoc />
        public int GetTaxSellFactorsCount(TaxFactorFindRequest request)
        {
            return this.tradeRepository.GetTaxSellFactorsCount(request);
        }

        /// <inheritdoc />
        public int GetTaxServiceFactorsCount(TaxFactorFindRequest request)
        {
            return this.tradeRepository.GetTaxServiceFactorsCount(request);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<SellFactorDto>> GetUncompleteOrders()
        {
            return await this.tradeRepository.GetUncompleteSellOrders();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<WarehouseFactorDto>> GetUncompleteWarehouseFactors()
        {
            return await this.tradeRepository.GetUncompleteWarehouseFactors();
        }

        /// <inheritdoc />
        public async Task RemovePreOrder(TrPreOrders preOrder)
        {
            // Removal of a pre-order is delegated whole; nothing is flagged or cascaded here.
            await this.tradeRepository.RemovePreOrder(preOrder);
        }

        /// <inheritdoc />
        public async Task<TrPreOrders> UpdatePreOrder(TrPreOrders preOrder)
        {
            return await this.tradeRepository.UpdatePreOrder(preOrder);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<SellReportDto>> GetPersonSellReports(SellFactorFindRequest request)
        {
            return await this.tradeRepository.GetPersonSellReports(request);
        }

        /// <inheritdoc />
        public async Task<int> GetLatestMarketerGroupUId()
        {
            return await this.tradeRepository.GetLatestMarketerGroupUId();
        }

        /// <inheritdoc />
        public async Task<TrMarketerGroups> InsertMarketerGroup(TrMarketerGroups marketerGroup)
        {
            return await this.tradeRepository.InsertMarketerGroup(marketerGroup);
        }

        /// <inheritdoc />
        public async Task<TrMarketerGroups> UpdateMarketerGroup(TrMarketerGroups editedGroup)
        {
            return await this.tradeRepository.UpdateMarketerGroup(editedGroup);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups()
        {
            return await this.tradeRepository.GetMarketerGroups();
        }

        /// <inheritdoc />
        public async Task<int> GetLatestMarketerUId()
        {
            return await this.tradeRepository.GetLatestMarketerUId();
        }

        /// <inheritdoc />
        public async Task<TrMarketers> InsertMarketer(TrMarketers marketer)
        {
            return await this.tradeRepository.InsertMarketer(marketer);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TrMarketers>> GetMarketers()
        {
            return await this.tradeRepository.GetMarketers();
        }

        /// <inheritdoc />
        public async Task<TrMarketers> EditMarketer(TrMarketers editedMarketer)
        {
            return await this.tradeRepository.EditMarketer(editedMarketer);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<MarketerGroupDto>> GetAllMarketerGroups()
        {
            return await this.tradeRepository.GetAllMarketerGroups();
        }

        /// <inheritdoc />
        public async Task InsertUpdateSellFactorMarkter(TrSellFactorMarketers sellFactorMarketer)
        {
            // One call covers both insert and update of the factor-marketer link; the repository
            // decides which applies.
            await this.tradeRepository.InsertUpdateSellFactorMarketer(sellFactorMarketer);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<PoorReportDto>> GetPoorSellReport(SellFactorFindRequest request)
        {
            // Materialised to a list because each row is modified in place below and then
            // returned.
            var result = (await this.tradeRepository.GetPoorSellReport(request)).ToList();

            // Back-of-sell amounts per person id for the same request, merged into the rows below.
            var backOfSells = await this.tradeRepository.GetBackOfSellsDic(request);

            // Float remains are fetched only for the persons in the report, with no start date and
            // the request's UntilDate as the end, so each remain is a running balance up to that
            // date.
            var floatRemains = await this.floatService.GetFloatRemains(new FloatRequest() { FloatItemIds = result.Select(a => a.PersonId), FromDate = null, UntilDate = request.UntilDate });

            // Sorted by FloatGroup before numbering, so Row follows group order and not the
            // repository's order.
            result = result.OrderBy(a => a.FloatGroup).ToList();

            // Numbers the rows from 1 and fills Remain and BackOfSell only for persons present in
            // the dictionaries; other rows keep whatever values the repository set.
            for (int i = 0; i < result.Count(); i++)
            {
                var item = result[i];

                item.Row = i + 1;

                if (floatRemains.ContainsKey(item.PersonId))
                {
                    item.Remain = floatRemains[item.PersonId];
                }

                if (backOfSells.ContainsKey(item.PersonId))
                {
                    item.BackOfSell = backOfSells[item.PersonId];
                }
            }

            return result;
        }

        /// <inheritdoc />
        public async Task<BackOfSellDto> GetBackOfSell(int sellFactorId)
        {
            return await this.tradeRepository.GetBackOfSell(sellFactorId);
        }

        /// <inheritdoc />
        public async Task UpdateBackOfSell(TrBackOfSells backOfSell)
        {
            // The saved entity replaces the argument, so the Id and Articles used below come from
            // the repository's result.
            backOfSell = await this.tradeRepository.UpdateBackOfSell(backOfSell);

            // Finds the accounting doc linked to this back-of-sell by reference type and id. The
            // result is used without a null check, unlike in RemoveBackOfSell.
            var doc = this.accountService.GetDocFromReference(DocReferenceTypes.BackOfSell, backOfSell.Id);
            // Regenerates all doc lines with isWhole left at its default of false, so the
            // per-article layout is used, and moves the doc date to the back-of-sell date.
            doc.Children = await this.GetBackOfSellDocArticles(backOfSell);
            doc.DocDate = backOfSell.Date;

            this.accountService.UpdateDoc(doc);
        }

        /// <summary>
        /// Builds the accounting lines for a back-of-sell. With isWhole, it mirrors the original
        /// sell doc with each line's side swapped. Otherwise it builds lines per article from the
        /// average cost, plus discount, tax, receivable and cash lines. Either way the lines are
        /// finally sorted by Type and renumbered. Both branches call articles.First() or
        /// FirstOrDefault().SellFactorArticle, so an empty article list throws.
        /// </summary>
        private async Task<List<AccDocArticles>> GetBackOfSellDocArticles(TrBackOfSells bos, bool isWhole = false)
        {
            var articles = bos.Articles;
            var docArticles = new List<AccDocArticles>();

            // Loaded once and searched with First for each account type needed; if a required
            // selected-account type is not configured, First throws InvalidOperationException.
            var selectedAccounts = await this.accountService.GetAllSelectedAccounts();

            if (isWhole)
            {
                // The sell doc is looked up from the first article's sell factor, so every article
                // is assumed to belong to one factor.
                var doc = this.accountService.GetSellDoc(articles.First().SellFactorArticle.SellFactorId);
                var isReceived = false;
                // ToArray takes a snapshot of the children before the loop builds the new lines.
                foreach (var item in doc.Children.ToArray())
                {
                    var accountId = 0;
                    // Only the first child posted to the sell or services receivable-detail
                    // account is redirected to the cash transaction account; isReceived stops any
                    // later receivable lines from being redirected. The receivable account is the
                    // first selected account of either of those two types.
                    if (!isReceived && item.AccountId == selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.SellReceivableDetail || a.SelectedAccountType == SelectedAccountTypes.ServicesReceivableDetail).AccountId)
                    {
                        accountId = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.TransactionCash).AccountId;
                        isReceived = true;
                    }
                    else
                    {
                        accountId = item.AccountId;
                    }

                    // Copies amount and float group/item from the sell-doc line and flips its
                    // side: Create becomes Invoice, and any other nature becomes Create. Row is
                    // provisional and is reassigned after sorting.
                    var articleToAdd = new AccDocArticles()
                    {
                        AccountId = accountId,
                        Amount = item.Amount,
                        CreatedAt = DateTime.Now,
                        Desc = $"بابت برگشت از فروش فاکتور {articles.First().SellFactorArticle.SellFactor.UId}",
                        FloatDocArticles = item.FloatDocArticles == null ? null : item.FloatDocArticles.Select(a => new FloatDocArticles()
                        {
                            FloatGroupId = a.FloatGroupId,
                            FloatItemId = a.FloatItemId,
                        }).ToList(),
                        Row = docArticles.Count + 1,
                        Type = item.Type == ArticleNature.Create ? ArticleNature.Invoice : ArticleNature.Create,
                        UserId = ConstValues.User.Id,
                    };

                    articleToAdd.Type = item.Type == ArticleNature.Create ? ArticleNature.Invoice : ArticleNature.Create;

                    docArticles.Add(articleToAdd);
                }
            }
            else
            {
                // Categories are loaded once here and passed by ref to GetProductCatRelation,
                // which only reads them.
                var cats = this.productService.GetCats().ToList();
                // Average costs are requested for every article's product, up to the date part of
                // the first article's sell factor date, so cost is measured as of the sale.
                var avgPrices = await this.avgPriceService.GetAvgPrices(new AvgPriceRequest()
                {
                    ProductIds = articles.Select(a => a.SellFactorArticle.ProductId),
                    EndDate = articles.First().SellFactorArticle.SellFactor.Date.Date,
                });

                // Worked example: one article, quantity 2, price 100, average cost 60, discount
                // 10, tax 9, avarez 0, header discount 0. totalSell is 200 and avg is 120. Invoice
                // lines: back-of-sell 120, discount 10, receivable 9+0+200-10-0 = 199. Create
                // lines: category 120, tax 9, cash 200. Both sides total 329.
                var totalSell = decimal.Zero;
                foreach (var item in articles)
                {
                    // totalSell sums quantity times price over all articles, before discount and
                    // tax; it feeds the receivable and cash lines.
                    totalSell += (item.Quantity * item.Price);

                    // avg is the returned quantity at average cost, or zero when no average exists
                    // for the product. It is posted twice for each article: to the back-of-sell
                    // account on the Invoice side and to the product's category account on the
                    // Create side.
                    var avg = decimal.Zero;
                    if (avgPrices.ContainsKey(item.SellFactorArticle.ProductId))
                    {
                        avg = item.Quantity * Convert.ToDecimal(avgPrices[item.SellFactorArticle.ProductId]);
                    }

                    // barkasht
                    docArticles.Add(new AccDocArticles()
                    {
                        AccountId = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.BackOfSell).AccountId,
                        Amount = avg,
                        CreatedAt = DateTime.Now,
                        Desc = $"بابت برگشت از فروش کالای {item.SellFactorArticle.Product.Name} فاکتور {item.BackOfSell.SellFactor.UId}",
                        Row = docArticles.Count + 1,
                        Type = ArticleNature.Invoice,
                        UserId = ConstValues.User.Id,
                    });

                    // cala
                    docArticles.Add(new AccDocArticles()
                    {
                        AccountId = GetProductCatRelation(item.SellFactorArticle.Product.CatId, ref cats),
                        Amount = avg,
                        CreatedAt = DateTime.Now,
                        Desc = $"بابت برگشت از فروش کالای {item.SellFactorArticle.Product.Name} فاکتور {item.BackOfSell.SellFactor.UId}",
                        Row = docArticles.Count + 1,
                        Type = ArticleNature.Create,
                        UserId = ConstValues.User.Id,
                    });
                }

                // The discount line is added when any article discount or the header discount is
                // positive; its amount is the article discounts plus the header discount.
                if (articles.Any(a => a.Discount > decimal.Zero) || bos.Discount > decimal.Zero)
                {
                    docArticles.Add(new AccDocArticles()
                    {
                        Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.Discount).Account,
                        Amount = articles.Sum(a => a.Discount) + bos.Discount,
                        CreatedAt = DateTime.Now,
                        Desc = $"بابت برگشت تخفیف برگشت از فروش فاکتور {bos.SellFactor.UId}",
                        Row = docArticles.Count + 1,
                        Type = ArticleNature.Invoice,
                        UserId = ConstValues.User.Id,
                    });
                }

                // The tax and avarez line is added only when some article has a positive amount of
                // either; its amount sums both across all articles.
                if (articles.Any(a => a.Avarez > decimal.Zero || a.Tax > decimal.Zero))
                {
                    docArticles.Add(new AccDocArticles()
                    {
                        Account = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.TaxAvarez).Account,
                        Amount = articles.Sum(a => a.Avarez) + articles.Sum(a => a.Tax),
                        CreatedAt = DateTime.Now,
                        Desc = "مالیات و عوارض برگشت از فروش فروش شماره",
                        Row = docArticles.Count + 1,
                        Type = ArticleNature.Create,
                        UserId = ConstValues.User.Id,
                    });
                }

                // The receivable line carries the net amount the customer is credited: tax +
                // avarez + totalSell - article discounts - header discount. Its float article ties
                // it to the sell factor's customer.
                docArticles.Add(new AccDocArticles()
                {
                    AccountId = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.ReceivableDetail).AccountId,
                    Amount = articles.Sum(a => a.Tax) + articles.Sum(a => a.Avarez) + totalSell - articles.Sum(a => a.Discount) - bos.Discount,
                    CreatedAt = DateTime.Now,
                    Desc = $"بابت برگشت از فروش فاکتور {articles.FirstOrDefault()?.BackOfSell.SellFactor.UId}",
                    FloatDocArticles = new List<FloatDocArticles>()
                        {
                            new FloatDocArticles()
                            {
                                // If the sell factor has no float group, the first group from
                                // GetFloatGroups(FloatTypes.All) is used; First throws if none
                                // exist.
                                FloatGroupId = articles.FirstOrDefault().SellFactorArticle.SellFactor.FloatGroupId ?? this.floatService.GetFloatGroups(FloatTypes.All).First().Id,
                                FloatItemId = articles.FirstOrDefault().SellFactorArticle.SellFactor.CustomerId,
                            },
                        },
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Invoice,
                    UserId = ConstValues.User.Id,
                });

                // The cash line takes the gross totalSell, with no tax or discount applied.
                docArticles.Add(new AccDocArticles()
                {
                    AccountId = selectedAccounts.First(a => a.SelectedAccountType == SelectedAccountTypes.TransactionCash).AccountId,
                    Amount = totalSell,
                    CreatedAt = DateTime.Now,
                    Desc = $"بابت برگشت از فروش فاکتور {articles.FirstOrDefault()?.BackOfSell.SellFactor.UId}",
                    Row = docArticles.Count + 1,
                    Type = ArticleNature.Create,
                    UserId = ConstValues.User.Id,
                });
            }

            // OrderBy is stable, so lines keep their build order within each Type. The numeric
            // order of the ArticleNature values decides which side comes first.
            docArticles = docArticles.OrderBy(a => a.Type).ToList();
            // Rows are rewritten from each line's position in the sorted list, giving 1..n and
            // replacing the provisional Row values set above.
            docArticles.ForEach(a => a.Row = docArticles.IndexOf(a) + 1);
            return docArticles;

            // Walks up the category tree until a category has a positive RelatedAccountId, and
            // returns that account id. Example: a product in category 7 with no account, whose
            // parent 3 has account 120, resolves to 120.
            static int GetProductCatRelation(int catId, ref List<TrCats> cats)
            {
                // Single throws if the category id is missing from the list or appears twice.
                var cat = cats.Single(d => d.Id == catId);

                if (cat.RelatedAccountId == null || cat.RelatedAccountId <= 0)
                {
                    // A category with no account and a null ParentCatId throws on .Value, so every
                    // branch of the tree needs an account somewhere up the line.
                    return GetProductCatRelation(cat.ParentCatId.Value, ref cats);
                }
                else
                {
                    return cat.RelatedAccountId.Value;
                }
            }
        }

        /// <inheritdoc />
        public async Task CreateBackOfSell(TrBackOfSells backOfSell, bool isWhole = false)
        {
            // The repository's returned entity is used from here on, so the doc reference below
            // gets the Id assigned at insert.
            backOfSell = await this.tradeRepository.InsertBackOfSell(backOfSell);

            // The title joins a fixed text with the sell factor's UId and description; a missing
            // SellFactor leaves those parts empty instead of throwing.
            var title = $"برگشت از فروش فاکتور {backOfSell?.SellFactor?.UId} - {backOfSell.SellFactor?.Desc}";

            // The new doc's UId is the latest doc UId plus one, read at this moment. Its lines
            // come from GetBackOfSellDocArticles with the caller's isWhole choice.
            var doc = new AccDocs()
            {
                Cat = DocCats.ReturnedSellInvoice,
                Children = await this.GetBackOfSellDocArticles(backOfSell, isWhole),
                CreatedAt = DateTime.Now,
                Desc = title,
                UId = this.accountService.GetLatestDocUId() + 1,
                DocDate = backOfSell.Date,
                DocReferences = new List<AccDocReferences>()
                {
                    new AccDocReferences()
                    {
                        // Links the doc to the back-of-sell, which is how UpdateBackOfSell and
                        // RemoveBackOfSell find it again later.
                        BackOfSellId = backOfSell.Id,
                        DocReferenceType = DocReferenceTypes.BackOfSell,
                    },
                },
                SaleMaliId = ConstValues.SaleMali.Id,
                UserId = ConstValues.User.Id,
            };

            // The doc is added only after the back-of-sell insert has finished; the two saves are
            // not wrapped in a shared transaction here.
            this.accountService.AddDoc(doc);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<BackOfSellDto>> GetBackOfSells(SellFactorFindRequest request)
        {
            return await this.tradeRepository.GetBackOfSells(request);
        }

        /// <inheritdoc />
        public TrWarehouseTransfers UpdateWarehouseTransfer(TrWarehouseTransfers editedFactor)
        {
            return this.tradeRepository.UpdateWarehouseTransfer(editedFactor);
        }

        /// <inheritdoc />
        public async Task<TrCashierDailyReports> UpdateCashDailyReport(TrCashierDailyReports report)
        {
            // Replaces any existing report for the same warehouse and date inside one repository
            // transaction. Any exception rolls back and returns null, so callers must treat null
            // as a failed save.
            try
            {
                this.tradeRepository.StartTransaction();
                // The lookup uses report.Warehouse.Id; a null Warehouse throws here and ends in
                // the rollback path.
                var existed = this.tradeRepository.GetCashDailyReport(report.Warehouse.Id, report.Date);
                if (existed != null)
                {
                    await this.tradeRepository.RemoveCashDailyReport(existed);
                }

                // The child expire and broken rows get Id 0 before the insert, so they carry no
                // ids from any earlier report.
                report.DailyReportExpires.ToList().ForEach(a => a.Id = 0);
                report.DailyReportBrokens.ToList().ForEach(a => a.Id = 0);

                var result = await this.tradeRepository.InsertCashDailyReport(report);
                this.tradeRepository.EndTransaction();
                return result;
            }
            catch
            {
                // The exception is swallowed after rollback; its details are not passed to the
                // caller.
                this.tradeRepository.RollbackTransaction();
                return null;
            }
        }

        /// <inheritdoc />
        public TrCashierDailyReports GetCashDailyReport(int id, DateTime date)
        {
            return this.tradeRepository.GetCashDailyReport(id, date);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<TrCashierDailyReports>> GetCashDailyReports(SellFactorFindRequest req)
        {
            return await this.tradeRepository.GetCashDailyReports(req);
        }

        /// <inheritdoc />
        public async Task UpdateFactors(List<SellFactorDto> selectedItems)
        {
            await this.tradeRepository.UpdateSellFactors(selectedItems);
        }

        /// <inheritdoc />
        public async Task UpdateCashDailyReports(IEnumerable<TrCashierDailyReports> reports)
        {
            await this.tradeRepository.UpdateCashDailyReports(reports);
        }

        /// <inheritdoc />
        public decimal GetPreCashierAmount(int id, DateTime now)
        {
            return this.tradeRepository.GetPreCashierAmount(id, now);
        }

        /// <inheritdoc />
        public decimal GetTotalSellByCash(int warehouseId, DateTime date)
        {
            return this.tradeRepository.GetTotalSellByCash(warehouseId, date);
        }

        /// <inheritdoc />
        public void RemoveBackOfSell(TrBackOfSells backOfSell)
        {
            // The linked accounting doc is soft-deleted first, and only if one exists; the
            // back-of-sell is removed after, whether or not a doc was found.
            var doc = this.accountService.GetDocFromReference(DocReferenceTypes.BackOfSell, backOfSell.Id);

            if (doc != null)
            {
                doc.IsDeleted = true;
                this.accountService.UpdateDoc(doc);
            }

            this.tradeRepository.RemoveBackOfSell(backOfSell);
        }

        /// <inheritdoc />
        public async Task<(int, decimal)> GetVelviriaCashReport(int warehouseId, DateTime? date, SourceTypes sourceType)
        {
            return await this.tradeRepository.GetVelviriaCashReport(warehouseId, date, sourceType);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<CustomerSellReportDto>> GetCustomerSellReport(SellFactorFindRequest req)
        {
            // Sell factor articles matching the request; every figure below is derived from these
            // and from the other lookups.
            var allArticles = await this.tradeRepository.GetCustomerSellReport(req);

            // Groups by customer and marketer, so a customer sold to by two marketers yields two
            // rows. Discount adds the article discounts to each distinct factor's header discount
            // counted once. Example: factor A with article discounts 5 and 3 and header 10, plus
            // factor B with an article discount of 0 and header 4, gives 5+3+0+10+4 = 22.
            var groupedArticles = allArticles.GroupBy(a => new { a.SellFactor.CustomerId, MarketerName = a.SellFactor.SellFactorMarketer?.Marketer?.Name, a.SellFactor.SellFactorMarketer?.MarketerId }).Select(a => new CustomerSellReportDto()
            {
                City = a.First().SellFactor.Customer.Person.City?.Name,
                Customer = a.First().SellFactor.Customer.Name,
                Discount = a.Sum(x => x.Discount) + a.GroupBy(x => x.SellFactor.Id).Sum(g => g.First().SellFactor.Discount),
                Marketer = a.Key.MarketerName,
                TotalSell = a.Sum(x => x.TotalPrice),
                CustomerId = a.Key.CustomerId,
                MarketerId = a.Key.MarketerId,
            }).ToList();

            // Back-of-sell articles for the same request, matched below on both customer and
            // marketer.
            var backs = await this.tradeRepository.GetBackOfSellArticles(req);

            // Account remains on the receivable-detail account for the request's date range and
            // person group; .Payload.Id is read without checking that a selected account was
            // found.
            var allReceives = await this.accountService.GetAccountRemain(new AccFindRequest()
            {
                Codings = new List<int>() { this.accountService.GetSelectedAccount(SelectedAccountTypes.ReceivableDetail).Payload.Id },
                From = req.FromDate,
                Until = req.UntilDate,
                PersonGroupId = req.FloatGroupId,
            });

            // Receipts and cheque status rows for the same request; both are keyed by person and
            // grouped below.
            var cheques = await this.tradeRepository.GetReceivesForCustomerReport(req);
            var chequeStatuses = await this.tradeRepository.GetChequeStatusesForCustomerReport(req);
            var remains = await this.floatService.GetFloatRemains(new FloatRequest() { FromDate = req.FromDate, UntilDate = req.UntilDate, FloatGroupId = req.FloatGroupId });

            // For each person and cheque, the status row with the highest Row is taken as the
            // cheque's current status and price.
            var groupedStatuses = chequeStatuses.GroupBy(a => new { a.PersonId, a.ChequeId }).Select(a => new
            {
                Status = a.OrderByDescending(a => a.Row).First().ChequeStatus,
                Price = a.OrderByDescending(a => a.Row).First().Cheque.Price,
                CustomerId = a.Key.PersonId,
            });
            // Sums receipt prices per person, giving one amount per customer.
            var groupedCheques = cheques.GroupBy(a => a.PersonId).Select(a => new
            {
                PersonId = a.Key,
                Amount = a.Sum(a => a.Price),
            });

            groupedArticles.ForEach(a =>
            {
                // BackOfSell sums FinalPrice over returned articles for the same customer and
                // marketer, so each row gets only its own marketer's returns.
                if (backs.Any(x => x.BackOfSell.SellFactor.CustomerId == a.CustomerId && x.BackOfSell.SellFactor.SellFactorMarketer?.MarketerId == a.MarketerId))
                {
                    a.BackOfSell = backs.Where(x => x.BackOfSell.SellFactor.CustomerId == a.CustomerId && x.BackOfSell.SellFactor.SellFactorMarketer?.MarketerId == a.MarketerId).Sum(x => x.FinalPrice);
                }

                // Receivable document amounts are per customer only, so every marketer row of one
                // customer shows the same total.
                if (groupedCheques.Any(x => x.PersonId == a.CustomerId))
                {
                    a.ReceivableDocAmount = groupedCheques.Where(z => z.PersonId == a.CustomerId).Sum(x => x.Amount);
                }

                // ReceivableAmount sums TotalBes over the customer's account-remain rows.
                // BackedDocsAmount sums the prices of the customer's cheques whose current status
                // is BackedCheque; it is filled only when account remains exist for the customer.
                if (allReceives.Any(x => x.FloatItemId != null && x.FloatItemId == a.CustomerId))
                {
                    a.ReceivableAmount = allReceives.Where(x => x.FloatItemId == a.CustomerId).Sum(x => x.TotalBes);
                    a.BackedDocsAmount = groupedStatuses.Where(x => x.CustomerId == a.CustomerId && x.Status == ChequeStatuses.BackedCheque).Sum(x => x.Price);
                }

                if (remains.Any(x => x.Key == a.CustomerId))
                {
                    // Dictionary keys are unique, so Single finds at most one entry; the check
                    // above ensures it finds one.
                    a.Remain = remains.Single(x => x.Key == a.CustomerId).Value;
                }
            });

            return groupedArticles.ToList();
        }

        /// <inheritdoc />
        public async Task<(int Factors, int Artciles, int Back, int BackArticle, int OfflineFactor, decimal Amount, decimal Cash)> GetCashierQuantities(int warehouseId, DateTime? date)
        {
            return await this.tradeRepository.GetCashierQuantities(warehouseId, date);
        }

        /// <inheritdoc />
        public decimal GetCardToCardReport(int warehouseId, DateTime date)
        {
            return this.tradeRepository.GetCardToCardReport(warehouseId, date);
        }

        /// <inheritdoc />
        public async Task<List<TrProductRelations>> GetExternalProductRelations(int warehouseId)
        {
            return await this.tradeRepository.GetExternalProductRelations(warehouseId);
        }

        /// <inheritdoc />
        public async Task<List<int>> GetExternalFactors(DateTime date)
        {
            return await this.tradeRepository.GetExternalFactors(date);
        }

        /// <inheritdoc />
        public void InsertSellFactors(List<TrSellFactors> factors)
        {
            this.tradeRepository.InsertSellFactors(factors);
        }

        /// <inheritdoc />
        public async Task<(int, decimal)?> GetVitrinSellReport(int warehouseId, DateTime? date)
        {
            return await this.tradeRepository.GetVitrinSellReport(warehouseId, date);
        }

        /// <inheritdoc />
        public int GetLatestFormalFactorUId()
        {
            return this.tradeRepository.GetLatestFormalFactorUId();
        }

        /// <inheritdoc />
        public List<TrSellFactors> ExplicitLoadTaxFactors(List<TrSellFactors> factors)
        {
            return this.tradeRepository.ExplicitLoadTaxFactors(factors);
        }

        public List<TrServiceFactors> ExplicitLoadTaxServiceFactors(List<TrServiceFactors> factors)
        {
            return this.tradeRepository.ExplicitLoadTaxServiceFactors(factors);
        }

        /// <inheritdoc />
        public async Task InsertTaxFactors(List<TrTaxFactors> taxFactors)
        {
            await this.tradeRepository.InsertTaxFactors(taxFactors);
        }

        public async Task InsertServiceTaxFactors(List<TrTaxServiceFactors> taxFactors)
        {
            await this.tradeRepository.InsertServiceTaxFactors(taxFactors);
        }

        public async Task UpdateTaxFactors(List<TrTaxFactors> updatedFactors)
        {
            await this.tradeRepository.UpdateTaxFactors(updatedFactors);
        }

        public async Task UpdateServiceTaxFactors(List<TrTaxServiceFactors> updatedFactors)
        {
            await this.tradeRepository.UpdateServiceTaxFactors(updatedFactors);
        }

        /// <inheritdoc />
        public DateTime GetLatestCashierReportDate(int warehouseId)
        {
            return this.tradeRepository.GetLatestCashierReportDate(warehouseId);
        }

        /// <inheritdoc />
        public async Task<TrPosDevices> AddPosDevice(TrPosDevices device)
        {
            return await this.tradeRepository.AddPosDevice(device);
        }

        /// <inheritdoc />
        public async Task<int> GetLatestPosDeviceUId()
        {
            return await this.tradeRepository.GetLatestPosDeviceUId();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<PosDto>> GetPosDevices()
        {
            return await this.tradeRepository.GetPosDevices();
        }

        /// <inheritdoc />
        public async Task<IEnumerable<MarketerDto>> GetAllMarketers()
        {
            return await this.tradeRepository.GetAllMarketers();
        }

        public void RemoveServiceSellFactor(TrServiceFactors serviceFactor)
        {
            serviceFactor.IsDeleted = true;
            this.tradeRepository.UpdateServiceFactor(serviceFactor);
        }

        public async Task<IEnumerable<TrSellFactors>> UpdateSellFactors(IEnumerable<TrSellFactors> sellFactors)
        {
            return await this.tradeRepository.UpdateSellFactors(sellFactors);
        }

        public async Task<bool> HasFormalUIdBefore(int formalUId)
        {
            return await this.tradeRepository.HasFormalUIdBefore(formalUId);
        }

        public async Task<IEnumerable<AccDocReferences>> InsertDocReferences(List<AccDocReferences> docRefs)
        {
            return await this.tradeRepository.InsertDocReferences(docRefs);
        }

        public async Task ReOredrFactors(bool formal, bool informal)
        {
            // Renumbers sell factors by date, then time, starting at 1. Formal and informal
            // numbering are redone independently, as chosen by the flags.
            var factors = await this.tradeRepository.GetSimpleSellFactors();

            var formalFactors = new List<TrSellFactors>();
            var informalFactors = new List<TrSellFactors>();
            if (formal)
            {
                // The formal set includes every Device-type factor, even a non-formal one. Such a
                // factor also lands in the informal set, so it gets both a FormalUId and a UId.
                formalFactors.AddRange(factors.Where(a => a.IsFormal || a.FactorType == FactorTypes.Device));

                formalFactors = formalFactors.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();

                // Pre-increment starts numbering at 1: three formal factors ordered by date and
                // time get FormalUIds 1, 2 and 3.
                var newUId = 0;
                formalFactors.ForEach(a => a.FormalUId = ++newUId);

                formalFactors = (await this.tradeRepository.UpdateSellFactors(formalFactors)).ToList();
            }

            // Informal factors are renumbered through UId, not FormalUId, in the same
            // date-then-time order.
            if (informal)
            {
                informalFactors.AddRange(factors.Where(a => !a.IsFormal));

                informalFactors = informalFactors.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();
                // A fresh counter, so informal numbering also starts at 1 whatever the formal pass
                // assigned.
                var newUId = 0;
                informalFactors.ForEach(a => a.UId = ++newUId);

                informalFactors = (await this.tradeRepository.UpdateSellFactors(informalFactors)).ToList();
            }
        }

        public async Task<List<SellFactorDto>> GetSellFactors(IEnumerable<int> enumerable, bool asNoTracking = false)
        {
            return await this.tradeRepository.GetSellFactors(enumerable, asNoTracking);
        }

        public async Task<SellFactorDto> GetSellFactor(int sellFactorId)
        {
            return await this.tradeRepository.GetSellFactor(sellFactorId);
        }

        public async Task<TrTaxFactors> GetSellTaxFactor(int id)
        {
            return await this.tradeRepository.GetSellTaxFactor(id);
        }

        public async Task<IEnumerable<TrTaxFactors>> GetSellTaxFactors(int id)
        {
            return await this.tradeRepository.GetSellTaxFactors(id);
        }

        public async Task<Dictionary<int, bool>> GetBackOfSells(IEnumerable<int> sellFactorIds)
        {
            // The repository returns the ids of factors that have a back-of-sell; below, each
            // requested id is mapped to whether it appears there.
            var result = await this.tradeRepository.GetBackOfSellFactors(sellFactorIds);

            var data = new Dictionary<int, bool>();

            // Every requested id gets an entry, true or false. A duplicate id in sellFactorIds
            // makes Dictionary.Add throw ArgumentException.
            foreach (var item in sellFactorIds)
            {
                if (result.Contains(item))
                {
                    data.Add(item, true);
                }
                else
                {
                    data.Add(item, false);
                }
            }

            return data;
        }
    }
}
