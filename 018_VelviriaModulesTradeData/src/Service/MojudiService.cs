/*
 * Computes stock quantities per product from four movement sources plus an opening stock. Buy and
 * sell rows come from the trade repository, and production outputs and consumed production
 * components come from the shared production service. GetMojudis folds these into one summary row
 * per product with an opening balance. GetProductMojudiDetail lists every movement in date order
 * as a running ledger, and GetProductMojudi returns one total for a single product that also seeds
 * that ledger's opening balance. The product list is loaded once, and every movement row is
 * matched to an instance from it by id.
 */
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Helpers.Extensions;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Entities;
using System.Linq.Expressions;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService : IMojudiService
    {
        /// <summary>
        /// Supplies the buy, sell, production and GetFp queryables and GetFpMojudi; each query
        /// takes the caller's MojudiFindRequest as its filter.
        /// </summary>
        private readonly ITradeRepository tradeRepository;
        /// <summary>
        /// Supplies production rows, counted as input, and production article rows, the components
        /// a production consumes, counted as output.
        /// </summary>
        private readonly ISharedProductionService productionService;
        /// <summary>
        /// Used here only to load the product list that movement rows are matched against.
        /// </summary>
        private readonly ISharedTradeServices productService;

        public MojudiService(ITradeRepository tradeRepository,
            ISharedProductionService productionService,
            ISharedTradeServices productService) {
            this.tradeRepository = tradeRepository;
            this.productionService = productionService;
            this.productService = productService;
        }

        /// <summary>
        /// Only the category and product filters are passed on, so the product list ignores the
        /// request's dates and warehouse. A movement whose product is not in this list gets a null
        /// Product in the lookups.
        /// </summary>
        private IEnumerable<TrProducts> GetAllProducts(MojudiFindRequest request)
        {
            return productService.GetAllProducts(new ProductFindRequest
            {
                CatId = request.CatId,
                ProductId = request.ProductId,
                ProductIds = request.ProductIds,
            });
        }

        /// <summary>
        /// Returns one row per product with period Input and Output, the opening PreQuantity, the
        /// net Mojudi and the closing RealMojudi. Each source is loaded and grouped on its own,
        /// then the partial rows are merged.
        /// </summary>
        public IEnumerable<MojudiDto> GetMojudis(MojudiFindRequest request) {

            var allProducts = GetAllProducts(request);

            // ToList runs the query first, so the grouping by an object taken from the in-memory
            // product list happens in memory. The anonymous key compares its Product by equality,
            // and FirstOrDefault hands back the same instance from allProducts for the same id, so
            // rows of one product land in one group.
            var buyProductMojudis = tradeRepository.GetBuyMojudisQueryable(request).Include(a => a.Warehouse)
                                                                                .ToList()
                                                                                .GroupBy(a => new { Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId) })
                                                                                .Select((a, g) => new MojudiDto
                                                                                {
                                                                                    Product = a.Key.Product,
                                                                                    Input = a.Sum(d => d.Quantity)
                                                                                });
            // Only the listed columns are projected into fresh PrProduction objects before
            // loading. Productions add to Input, like buys.
            var productionMojudis = productionService.GetProductionMojudis(request).Include(a => a.Product).ThenInclude(a => a.Cat)
                                                                                .Select(a => new PrProduction{
                                                                                    ProductId = a.ProductId,
                                                                                    Quantity = a.Quantity,
                                                                                    Price = a.Price,
                                                                                    TotalPrice = a.TotalPrice,
                                                                                    Date = a.Date, 
                                                                                })
                                                                                .ToList()
                                                                                .GroupBy(a => new { Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId) })
                                                                                .Select((a, g) => new MojudiDto
                                                                                {
                                                                                    Product = a.Key.Product,
                                                                                    Input = a.Sum(d => d.Quantity)
                                                                                });
            // Sells reduce stock, so their quantities go to Output.
            var sellProductMojudis = tradeRepository.GetSellMojudisQueryable(request).Include(a => a.Warehouse)
                                                                                .ToList()
                                                                                .GroupBy(a => new { Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId) })
                                                                                .Select((a, g) => new MojudiDto
                                                                                {
                                                                                    Product = a.Key.Product,
                                                                                    Output = a.Sum(d => d.Quantity)
                                                                                });

            // Consumed components are grouped by ComponentId rather than ProductId and count as
            // Output, because using a product as a part takes it out of stock.
            var componentProductMojudis = productionService.GetProductionArticleMojudis(request).Include(a => a.Component).ThenInclude(a => a.Cat)
                                                                                .Select(a => new PrProductionArticles
                                                                                {
                                                                                    Quantity = a.Quantity,
                                                                                    Price = a.Price,
                                                                                    Production = new PrProduction { Date = a.Production.Date },
                                                                                    TotalPrice = a.TotalPrice,
                                                                                    ComponentId = a.ComponentId
                                                                                })
                                                                                .ToList()
                                                                                .GroupBy(a => new { Product = allProducts.FirstOrDefault(x => x.Id == a.ComponentId) })
                                                                                .Select((a, g) => new MojudiDto
                                                                                {
                                                                                    Product = a.Key.Product,
                                                                                    Output = a.Sum(d => d.Quantity)
                                                                                });


            // The opening balance runs to the day before FromDate; for example, FromDate on the
            // 10th gives UntilDate on the 9th. Movements on FromDate are then counted once, in the
            // rows above, and not again in the opening balance.
            var preRequest = new MojudiFindRequest
            {
                UntilDate = request.FromDate == null ? null : request.FromDate.Value.AddDays(-1),
                WarehouseId = request.WarehouseId,
            };
            // When FromDate is null, the rows above already hold every transaction, so only the
            // opening stock is taken.
            var PreMojudis = request.FromDate != null ? GetProductMojudis(preRequest).ToList()
                : tradeRepository.GetFpMojudisQueryable(preRequest).ToList().GroupBy(a => a.ProductId)
                    .Select(a => new MojudiDto { ProductId = a.Key, RealMojudi = a.Sum(x => x.Quantity) }).ToList();

            // All four sources share one list, so a product with both buys and sells yields two
            // partial rows that the grouping below merges.
            var results = new List<MojudiDto>();
            results.AddRange(buyProductMojudis);
            results.AddRange(sellProductMojudis);
            results.AddRange(productionMojudis);
            results.AddRange(componentProductMojudis);
            
            // Each partial row sets only Input or only Output, so the sums give the period totals.
            // PreQuantity is the RealMojudi of the opening row with the same product id, or 0 if
            // there is none.
            results = results.GroupBy(a => new { a.Product })
                                        .Select((a, g) => new MojudiDto
                                        {
                                            Product = a.Key.Product,
                                            Input = a.Sum(x => x.Input),
                                            Output = a.Sum(x => x.Output),
                                            PreQuantity = PreMojudis.Any(x => x.ProductId == a.Key.Product.Id) ? PreMojudis.FirstOrDefault(x => x.ProductId == a.Key.Product.Id).RealMojudi : 0
                                        }).ToList();
            // Mojudi is the net movement within the period, and RealMojudi adds the opening
            // balance. Example: PreQuantity 10, Input 7 and Output 4 give Mojudi 3 and RealMojudi
            // 13.
            for(var i = 0; i < results.Count; i++)
            {
                var result = results[i];
                results[i].Mojudi = result.Input - result.Output;
                results[i].RealMojudi = result.PreQuantity + result.Input - result.Output;
            }
            return results;
        }

        /// <summary>
        /// Returns null without a ProductId. Unlike GetProductMojudi, it nets only the repository's
        /// production rows against sells, with no buys, components or opening stock, and both sums
        /// are computed by the database.
        /// </summary>
        public MojudiDto GetMultiDimProductMojudi(MojudiFindRequest request) {
            if(request.ProductId == null) return null;
            var productionMojudi = tradeRepository.GetProductionMojudisQueryable(request).Sum(a => a.Quantity);
            var sellMojudi = tradeRepository.GetSellMojudisQueryable(request).Sum(a => a.Quantity);
            return new MojudiDto
            {
                Mojudi = productionMojudi - sellMojudi
            };
        }

        /// <summary>
        /// Total stock for one product under the request's filters: opening stock plus buys and
        /// productions, minus sells and consumed components. Returns null when ProductId is
        /// missing. Each sum is awaited before the next query starts. Example: opening 20, buys 5,
        /// productions 3, sells 6 and components 2 give 20.
        /// </summary>
        public async Task<MojudiDto> GetProductMojudi(MojudiFindRequest request) {
            if(request.ProductId == null) return null;
            var buys = await tradeRepository.GetBuyMojudisQueryable(request).SumAsync(a => a.Quantity);
            var productions = await productionService.GetProductionMojudis(request).SumAsync(a => a.Quantity);
            var sells = await tradeRepository.GetSellMojudisQueryable(request).SumAsync(a => a.Quantity);
            var components = await productionService.GetProductionArticleMojudis(request).SumAsync(a => a.Quantity);

            var preQuantity = await tradeRepository.GetFpMojudisQueryable(request).SumAsync(a => a.Quantity);
            
            return new MojudiDto
            {
                Mojudi = preQuantity + buys + productions - (sells + components)
            };
        }

        /// <summary>
        /// Builds a ledger with one row per movement, sorted by date. Each row carries its own net
        /// change plus running totals that start from an opening balance computed for the period
        /// before FromDate.
        /// </summary>
        public async Task<IEnumerable<ProductMojudiDto>> GetProductMojudiDetail(MojudiFindRequest request) {

            var allProducts = GetAllProducts(request);

            // Each helper returns one row per movement with only Input or only Output set, tagged
            // with a fixed label, the document's UId and a yyyy/MM/dd date string.
            var buys = GetProductBuys(request, allProducts);
            var productions = GetProductProductions(request, allProducts);
            var sells = GetProductSells(request, allProducts);
            var components = GetProductComponents(request, allProducts);
            GetWarehouseMojudi(request);

            var results = new List<ProductMojudiDto>();
            results.AddRange(buys);
            results.AddRange(sells);
            results.AddRange(productions);
            results.AddRange(components);
            // Rows are sorted by the value ConvertShamsiToMiladi gives for each date string, not
            // by the string itself. OrderBy is stable, so rows on the same date keep the order
            // buys, sells, productions, components.
            results = results.OrderBy(a => a.Date.ConvertShamsiToMiladi()).ToList();
            // The opening balance covers everything up to the day before FromDate, so rows on
            // FromDate are not counted twice. When FromDate is null, the rows already hold every
            // transaction, so only the opening stock is taken.
            var mojudi = request.FromDate != null || request.ProductId == null
                ? await GetProductMojudi(new MojudiFindRequest
                {
                    ProductId = request.ProductId,
                    UntilDate = request.FromDate == null ? null : request.FromDate.Value.AddDays(-1),
                    WarehouseId = request.WarehouseId,
                })
                : new MojudiDto { Mojudi = await tradeRepository.GetFpMojudi(request.ProductId.Value, request.WarehouseId) };
            // Running ledger. Example: opening 10, then a buy of 5 gives Mojudi 5, PreQuantity 10
            // and RealMojudi 15. A following sell of 3 gives Mojudi 2, PreQuantity 15 and
            // RealMojudi 12.
            for(var i = 0; i < results.Count; i++)
            {
                // result and results[i] are the same object, so the PreQuantity set below is the
                // value the RealMojudi line reads.
                var result = results[i];
                results[i].Mojudi = result.Input - result.Output;
                if(i == 0){
                    // mojudi is null when GetProductMojudi receives no ProductId, so the first row
                    // then starts from 0.
                    results[i].PreQuantity = mojudi?.Mojudi ?? 0;
                }
                else {
                    // Mojudi accumulates the net change over all rows so far, while PreQuantity
                    // chains from the previous row's closing RealMojudi.
                    results[i].Mojudi += results[i - 1].Mojudi;
                    results[i].PreQuantity = results[i - 1].RealMojudi;
                }
                results[i].RealMojudi = result.PreQuantity + result.Input - result.Output;
            }
            return results;
        }

        /// <summary>
        /// Production rows are stock input dated by the production itself. The allProducts lookup
        /// and the date conversion sit in the final projection, which EF Core evaluates on the
        /// client after fetching.
        /// </summary>
        private IEnumerable<ProductMojudiDto> GetProductProductions(MojudiFindRequest request, IEnumerable<TrProducts> allProducts)
        {
            return productionService.GetProductionMojudis(request).OrderBy(a => a.Date)
                                .Select(a => new ProductMojudiDto
                                {
                                    TransactionType = "تولید",
                                    TransactionUId = a.UId,
                                    Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId),
                                    Input = a.Quantity,
                                    Date = a.Date.ConvertMiladiToShamsi("yyyy/MM/dd")
                                }).ToList();
        }

        /// <summary>
        /// Components are stock output. Their UId and date come from the parent production, so all
        /// parts of one production share its document and day.
        /// </summary>
        private IEnumerable<ProductMojudiDto> GetProductComponents(MojudiFindRequest request, IEnumerable<TrProducts> allProducts)
        {
            return productionService.GetProductionArticleMojudis(request).OrderBy(a => a.Production.Date)
                                .Select(a => new ProductMojudiDto
                                {
                                    TransactionType = "جزو تولید",
                                    TransactionUId = a.Production.UId,
                                    Product = allProducts.FirstOrDefault(x => x.Id == a.ComponentId),
                                    Output = a.Quantity,
                                    Date = a.Production.Date.ConvertMiladiToShamsi("yyyy/MM/dd")
                                }).ToList();
        }

        /// <summary>
        /// Sell rows are stock output, carrying their warehouse, with UId and date taken from the
        /// sell factor.
        /// </summary>
        private IEnumerable<ProductMojudiDto> GetProductSells(MojudiFindRequest request, IEnumerable<TrProducts> allProducts)
        {
                    return tradeRepository.GetSellMojudisQueryable(request).OrderBy(a => a.SellFactor.Date).Include(a => a.Warehouse)
                                .Select(a => new ProductMojudiDto
                                {
                                    TransactionType = "قبض فروش",
                                    TransactionUId = a.SellFactor.UId,
                                    Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId),
                                    Warehouse = a.Warehouse,
                                    Output = a.Quantity,
                                    Date = a.SellFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd")
                                }).ToList();
        }

        /// <summary>
        /// Buy rows are stock input, carrying their warehouse, with UId and date taken from the buy
        /// factor.
        /// </summary>
        private IEnumerable<ProductMojudiDto> GetProductBuys(MojudiFindRequest request, IEnumerable<TrProducts> allProducts)
        {
            return tradeRepository.GetBuyMojudisQueryable(request).OrderBy(a => a.BuyFactor.Date).Include(a => a.Warehouse)
                                .Select(a => new ProductMojudiDto
                                {
                                    TransactionType = "قبض خرید",
                                    TransactionUId = a.BuyFactor.UId,
                                    Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId),
                                    Warehouse = a.Warehouse,
                                    Input = a.Quantity,
                                    Date = a.BuyFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd")
                                }).ToList();
        }
    }
}
