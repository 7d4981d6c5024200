/*
 * Computes product stock balances from five sources: opening (fp) records, buy lines, production
 * outputs, production component lines and sell lines, all read with the same request from
 * tradeRepository and productionService. GetProductMojudis sums each source per product and nets
 * the sums into one balance per product. GetRialiProductMojudi turns every record into a row and
 * walks the rows in date and time order, keeping a running quantity and a weighted average unit
 * price. GetProductFpMojudis supplies the opening rows for that ledger.
 */
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService : IMojudiService
    {
        /// <summary>
        /// Each source is loaded with ToList before GroupBy, so the grouping and summing run in
        /// memory. Each partial DTO sets only the one quantity field for its source, so in the
        /// final regroup the other sources add nothing to that field.
        /// </summary>
        public IEnumerable<MojudiDto> GetProductMojudis(MojudiFindRequest request)
        {
            var buysGroupBy = tradeRepository.GetBuyMojudisQueryable(request).ToList().GroupBy(a => a.ProductId);

            var buyMojudis = buysGroupBy.Select((a, g) => new MojudiDto()
            {
                ProductId = a.Key,
                Input = a.Sum(x => x.Quantity)
            });

            var productionGroupBys = productionService.GetProductionMojudis(request).ToList().GroupBy(a => a.ProductId);
            

            var preProductionMojudis = productionGroupBys.Select(a => new MojudiDto()
            {
                ProductId = a.Key,
                Production = a.Sum(x => x.Quantity)
            });

            // Component lines are grouped by ComponentId and stored as ProductId, so consumed
            // components reduce the balance of the product that was used up.
            var preProductionArticlesGroupBys = productionService.GetProductionArticleMojudis(request).ToList().GroupBy(a => a.ComponentId);

            var preProductionArticlesMojudis = preProductionArticlesGroupBys.Select((a, g) => new MojudiDto()
            {
                ProductId = a.Key,
                ConsumedComponent = a.Sum(x => x.Quantity)
            });


            var sellGroupBy = tradeRepository.GetSellMojudisQueryable(request).ToList().GroupBy(a => a.ProductId);

            var sellMojudis = sellGroupBy.Select((a, i) => new MojudiDto()
            {
                ProductId = a.Key,
                Output = a.Sum(x => x.Quantity)
            });


            var fpGroupBy = tradeRepository.GetFpMojudisQueryable(request).ToList().GroupBy(a => a.ProductId);

            var fpMojudis = fpGroupBy.Select((a, i) => new MojudiDto()
            {
                ProductId = a.Key,
                Mojudi = a.Sum(x => x.Quantity)
            });

            // The AddRange order does not change the result, because the rows are regrouped and
            // summed per product below.
            var mojudis = new List<MojudiDto>();
            mojudis.AddRange(buyMojudis);
            mojudis.AddRange(preProductionMojudis);
            mojudis.AddRange(sellMojudis);
            mojudis.AddRange(fpMojudis);
            mojudis.AddRange(preProductionArticlesMojudis);

            // For example, a product with opening 10, bought 4, produced 2, sold 6 and consumed as
            // a component 3 nets 10 + 4 + 2 - 6 - 3 = 7. A product found in only one source still
            // gets a row.
            return mojudis.GroupBy(a => a.ProductId).Select(a => new MojudiDto()
            {
                ProductId = a.Key,
                RealMojudi = a.Sum(x => x.Mojudi) + a.Sum(x => x.Input) + a.Sum(x => x.Production) - a.Sum(x => x.Output) - a.Sum(x=> x.ConsumedComponent)
            }).ToList();
        }

        /// <summary>
        /// Incoming rows (opening, purchases, production outputs) fill the Event fields, and
        /// outgoing rows (sales, component use) fill the BT fields. The loop below reads the two
        /// sets of fields differently.
        /// </summary>
        public IEnumerable<ProductMojudiDto> GetRialiProductMojudi(MojudiFindRequest request)
        {
            // Each row looks up its product in this list by id, and an id that is not in the list
            // leaves Product null.
            var allProducts = GetAllProducts(request);
            var fp = GetProductFpMojudis(request);

            // Dates become Shamsi strings in a fixed-width "yyyy/MM/dd" format, which is what the
            // combined sort below orders by. That sort replaces this per-source OrderBy.
            var bf = tradeRepository.GetBuyMojudisQueryable(request).OrderBy(a => a.BuyFactor.Date)
                .Include(a => a.Warehouse)
                .Select(a => new ProductMojudiDto()
                {
                    TransactionType = "قبض خرید",
                    TransactionUId = a.BuyFactor.UId,
                    Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId),
                    Warehouse = a.Warehouse,
                    EventQuantity = a.Quantity,
                    EventPrice = a.Price,
                    EventTotalPrice = a.TotalPrice,
                    Date = a.BuyFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                    Time = a.BuyFactor.Time
                }).ToList();

            // pr and prt are not materialized here and are enumerated when AddRange runs.
            var pr = productionService.GetProductionMojudis(request)
                .OrderBy(a => a.Date)
                .Select(a => new ProductMojudiDto()
                {
                    TransactionType = "تولید",
                    TransactionUId = a.UId,
                    Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId),
                    EventQuantity = a.Quantity,
                    EventPrice = a.Price,
                    EventTotalPrice = a.TotalPrice,
                    Date = a.Date.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                    Time = a.Time
                });

            var sf = tradeRepository.GetSellMojudisQueryable(request).OrderBy(a => a.SellFactor.Date)
                .Include(a => a.Warehouse)
                .Select(a => new ProductMojudiDto()
                {
                    TransactionType = "قبض فروش",
                    TransactionUId = a.SellFactor.UId,
                    Product = allProducts.FirstOrDefault(x => x.Id == a.ProductId),
                    Warehouse = a.Warehouse,
                    BTQuantity = a.Quantity,
                    BTPrice = a.Price,
                    BTTotalPrice = a.TotalPrice,
                    Date = a.SellFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                    Time = a.SellFactor.Time
                }).ToList();


            var prt = productionService.GetProductionArticleMojudis(request)
                .Include(a=> a.Production).OrderBy(a => a.Production.Date)
                .Select(a => new ProductMojudiDto()
                {
                    TransactionType = "جزء تولید",
                    TransactionUId = a.Production.UId,
                    Product = allProducts.FirstOrDefault(x => x.Id == a.ComponentId),
                    BTQuantity = a.Quantity,
                    BTPrice = a.Price,
                    BTTotalPrice = a.TotalPrice,
                    Date = a.Production.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                    Time = a.Production.Time
                });


            var all = new List<ProductMojudiDto>();

            // Opening rows set no Date or Time and keep their defaults for the sort.
            all.AddRange(fp);
            all.AddRange(bf);
            all.AddRange(pr);
            all.AddRange(sf);
            all.AddRange(prt);

            // OrderBy is stable, so rows with equal date and time keep the order opening, buy,
            // production, sell, component.
            all = all.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();

            for (int i = 0; i < all.Count; i++)
            {
                var pm = all[i];
                // The first row starts from nothing, so its balance is just its own incoming minus
                // outgoing quantity.
                if (i == 0)
                {
                    pm.RemainQuantity = pm.EventQuantity - pm.BTQuantity;
                    pm.RemainPrice = pm.EventPrice;
                }
                else
                {
                    // An incoming row folds its total price into the average. For example, 10 left
                    // at 100, then 10 bought for 1400 in total, gives 20 left at (1000 + 1400) /
                    // 20 = 120.
                    if (pm.EventQuantity > 0)
                    {
                        pm.RemainQuantity = all[i - 1].RemainQuantity + pm.EventQuantity - pm.BTQuantity;
                        // When the balance is zero, the division is not done, and the row's own
                        // unit price is used instead.
                        if (pm.RemainQuantity != 0)
                        {
                            pm.RemainPrice = (all[i - 1].RemainQuantity * all[i - 1].RemainPrice + pm.EventTotalPrice) / (pm.RemainQuantity);
                        }
                        else
                        {
                            pm.RemainPrice = pm.EventPrice;
                        }
                    }
                    else
                    {
                        // An outgoing row lowers the quantity but keeps the previous average. For
                        // example, 20 left at 120 with 5 sold gives 15 at 120.
                        pm.RemainQuantity = all[i - 1].RemainQuantity + pm.EventQuantity - pm.BTQuantity;
                        pm.RemainPrice = all[i - 1].RemainPrice;
                    }
                }
            }

            return all;
        }
        /// <summary>
        /// Opening rows use the record Id as TransactionUId and compute the total price as price
        /// times quantity.
        /// </summary>
        IEnumerable<ProductMojudiDto> GetProductFpMojudis(MojudiFindRequest request)
        {
            return tradeRepository.GetFpMojudisQueryable(request)
                .Include(a => a.Warehouse)
                .Include(a => a.Product)
                .Select(a => new ProductMojudiDto()
                {
                    TransactionType = "اول دوره",
                    TransactionUId = a.Id,
                    Product = a.Product,
                    Warehouse = a.Warehouse,
                    EventPrice = a.Price,
                    EventQuantity = a.Quantity,
                    EventTotalPrice = a.Price * a.Quantity
                }).ToList();
        }
    }
}
