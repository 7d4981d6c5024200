/*
 * Serves as the trade service layer over the trade and production repositories, mostly passing
 * their queries and lists straight through. Its own work is in three places: netting per-product
 * stock balances from several movement sources, computing a running average cost per product from
 * date-ordered movements, and reconciling a product's component list against the stored one.
 * GetAvgPrices depends on GetAvgArticles, and UpdateProductComponents depends on GetComponents for
 * the stored rows.
 */
using Velviria.Libs.Data.Shared.Repositories.Production.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Trade.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data.Shared.Services.Trade
{
    public class SharedTradeServices : ISharedTradeServices
    {
        private readonly ISharedTradeRepository repo;
        private readonly ISharedProductionRepository productionRepo;

        public SharedTradeServices(ISharedTradeRepository repo, ISharedProductionRepository productionRepo)
        {
            this.repo = repo;
            this.productionRepo = productionRepo;
        }

        /// <summary>
        /// The Include loads each row's Component navigation along with it. The query is not
        /// executed here, so callers can filter or page it further before it runs.
        /// </summary>
        public IQueryable<TrProductComponents> GetComponents(int productId)
        {
            return repo.GetProductComponents(productId).Include(a => a.Component);
        }

        public async Task<IEnumerable<ProductDto>> GetProductionProducts()
        {
            return await repo.GetProductionProducts();
        }

        /// <summary>
        /// Nine repository sources are awaited one after another, each giving quantities grouped by
        /// product id. Purchases, production, transfers, opening figures and returned sales count
        /// as additions; sales, consumed components, warehouse factors and returned purchases are
        /// negated. A product missing from every source has no key in the result.
        /// </summary>
        public async Task<Dictionary<int, decimal>> GetProductMojudis(AvgPriceRequest avgPriceRequest)
        {
            var fp = await repo.GetFPMojudis(avgPriceRequest);
            var buys = await repo.GetBuyArticleMojudis(avgPriceRequest);
            var productions = await productionRepo.GetProductionMojudis(avgPriceRequest);
            var sells = await repo.GetSellArticleMojudis(avgPriceRequest);
            var components = await productionRepo.GetSimpleComponentMojudis(avgPriceRequest);
            var warehouseFactors = await repo.GetWarehouseFactorArticleMojudis(avgPriceRequest);
            var transfers = await repo.GetWarehouseTransfersForMojudi(avgPriceRequest);
            var backOfBuys = await repo.GetBackOfBuysForMojudis(avgPriceRequest);
            var backOfSells = await repo.GetBackOfSellsForMojudis(avgPriceRequest);

            var allItems = new List<MojudiItem>();
            foreach (var item in fp)
            {
                allItems.Add(new MojudiItem(item.Key, item.Sum(a => a)));
            }

            foreach (var item in buys)
            {
                allItems.Add(new MojudiItem(item.Key, item.Sum(a => a)));
            }

            foreach (var item in productions)
            {
                allItems.Add(new MojudiItem(item.Key, item.Sum(a => a)));
            }

            foreach (var item in sells)
            {
                allItems.Add(new MojudiItem(item.Key, -item.Sum(a => a)));
            }

            foreach (var item in components)
            {
                allItems.Add(new MojudiItem(item.Key, -item.Sum(a => a)));
            }

            foreach (var item in warehouseFactors)
            {
                allItems.Add(new MojudiItem(item.Key, -item.Sum(a => a)));
            }

            foreach (var item in transfers)
            {
                allItems.Add(new MojudiItem(item.Key, item.Sum(a => a)));
            }

            foreach (var item in backOfBuys)
            {
                allItems.Add(new MojudiItem(item.Key, -item.Sum(a => a)));
            }

            foreach (var item in backOfSells)
            {
                allItems.Add(new MojudiItem(item.Key, item.Sum(a => a)));
            }

            // Rows for the same product from different sources are summed here. For example, a buy
            // of 10, a sell of 4 and a returned sale of 1 give 7.
            return allItems.GroupBy(a => a.productId).ToDictionary(g => g.Key, v => v.Sum(x => x.quantity));
        }

        public async Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req)
        {
            return await repo.GetAvgArticles(req);
        }

        /// <summary>
        /// Computes a moving weighted-average cost per product, replaying its movements in time
        /// order.
        /// </summary>
        public async Task<Dictionary<int, double>> GetAvgPrices(AvgPriceRequest req)
        {
            var result = new Dictionary<int, double>();
            var allItems = await GetAvgArticles(req);
            // Nulls sort as the default date, and only the date part is compared, so Time settles
            // order within a day. The replay below relies on this order, which GroupBy keeps
            // within each product.
            allItems = allItems.OrderBy(a => a.Date.GetValueOrDefault().Date).ThenBy(a => a.Time).ToList();
            var groupedList = allItems.GroupBy(a => a.ProductId).Select(a => a.ToList()).ToList();
            foreach (var grouped in groupedList)
            {
                var totalInput = 0.0;
                var totalOutput = 0.0;
                var mojudi = 0.0;
                var avgPrice = 0.0;
                foreach (var item in grouped)
                {
                    // This writes the absolute values back onto the DTOs themselves, so the signs
                    // from the source rows are lost.
                    item.Quantity = Math.Abs(item.Quantity);
                    item.AvgPrice = Math.Abs(item.AvgPrice);
                    if (item.IsMajor)
                    {
                        // For this one transaction type, the line's Discount is taken off its
                        // input value.
                        if (item.TransactionType == TransactionTypes.بازگشت_از_فروش)
                        {
                            totalInput += (double)(item.Quantity * item.AvgPrice - item.Discount);
                        }
                        else
                        {
                            totalInput += (double)(item.Quantity * item.AvgPrice);
                        }
                    }
                    else
                    {
                        // An outgoing item is costed at the average as it stands before it leaves.
                        // The average is only recomputed while stock is positive and input value
                        // covers output value; otherwise the last average is kept.
                        avgPrice = (mojudi <= 0 || totalInput < totalOutput) ? avgPrice :
                                    (totalInput - totalOutput) / mojudi;
                        // Worked example: buy 10 at 5 gives input 50, stock 10 and average 5.
                        // Selling 4 charges 20 to output and leaves stock 6. Buying 6 at 8 raises
                        // input to 98 and stock to 12, so the average becomes (98−20)/12 = 6.5.
                        totalOutput += (double)item.Quantity * avgPrice;
                    }
                    mojudi += (double)(item.IsMajor ? item.Quantity : -item.Quantity);
                    if (item.IsMajor)
                        avgPrice = (mojudi <= 0 || totalInput < totalOutput) ? avgPrice :
                        (totalInput - totalOutput) / mojudi;
                }
                // Each group holds at least one item, so FirstOrDefault here always returns a row.
                result.Add(grouped.FirstOrDefault().ProductId, avgPrice);
            }
            return result;
        }

        public async Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType = null)
        {
            return await repo.GetSimpleProducts(productType);
        }

        /// <summary>
        /// Every incoming row is first stamped with the target productId. Reconciliation then runs
        /// separately for each component Name, and each pair of ComponentId and WarehouseId is
        /// treated as one line.
        /// </summary>
        public async Task UpdateProductComponents(IEnumerable<TrProductComponents> productComponents, int productId)
        {
            foreach (var productCom in productComponents)
            {
                productCom.ProductId = productId;
            }
            var preComponents = await GetComponents(productId).ToListAsync();
            // Only names present in the incoming list are visited, so stored components under any
            // other name are left untouched.
            foreach (var components in productComponents.GroupBy(a => a.Name).Select(a => a.ToList()))
            {
                var preSameNameComponents = preComponents.Where(a => a.Name == components.FirstOrDefault()?.Name);
                // These queries are deferred and run again each time they are enumerated,
                // including inside UpdateComponents.
                var removedComps = preSameNameComponents.Where(a => !components.Any(x => x.ComponentId == a.ComponentId && x.WarehouseId == a.WarehouseId));
                var updatedComps = preSameNameComponents.Where(a => !removedComps.Any(x => x.ComponentId == a.ComponentId && x.WarehouseId == a.WarehouseId));
                foreach (var item in updatedComps)
                {
                    // The stored entity takes its quantity from the first incoming row with the
                    // same key, so a later duplicate is ignored.
                    item.Quantity = components.First(a => a.ComponentId == item.ComponentId && a.WarehouseId == item.WarehouseId).Quantity;
                }
                var newComps = components.Where(a => !preSameNameComponents.Any(x => x.ComponentId == a.ComponentId && x.WarehouseId == a.WarehouseId));
                // The repository is called once per name group, each time with that group's
                // removed, updated and new rows.
                await repo.UpdateComponents(removedComps, updatedComps, newComps);
            }
        }
        public async Task<TrProducts> UpdateSimpleProduct(TrProducts product)
        {
            return await repo.UpdateSimpleProduct(product);
        }

        public async Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups()
        {
            return await repo.GetMarketerGroups();
        }

        public async Task<IEnumerable<TrMarketers>> GetMarketers()
        {
            return await repo.GetMarketers();
        }

        public async Task<ListResponseBase<TrPriceTypes>> GetPriceTypes()
        {
            return ListResponseBase<TrPriceTypes>.Success(await repo.GetPriceTypes());
        }

        public async Task<ListResponseBase<TrWarehouses>> GetWarehouses()
        {
            return ListResponseBase<TrWarehouses>.Success(await repo.GetWarehouses());
        }

        public IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest)
        {
            return repo.GetAllProducts(productFindRequest);
        }

        public IQueryable<TrCats> GetCats()
        {
            return repo.GetCats();
        }

        public async Task RemoveComponents(List<TrProductComponents> comps)
        {
            await repo.RemoveProductComponents(comps);
        }

        /// <summary>
        /// The per-source row that GetProductMojudis builds; it already carries the sign for the
        /// direction of that source.
        /// </summary>
        private record MojudiItem(int productId, decimal quantity);
    }
}
