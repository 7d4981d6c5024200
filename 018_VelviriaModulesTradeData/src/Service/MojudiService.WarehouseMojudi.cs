/*
 * Computes product stock from opening quantities, buy rows and sell rows. GetWarehouseMojudi sums
 * each source per warehouse and product and nets them into one quantity per product.
 * GetRialiProductMojudis merges opening, buy and sell rows into one list ordered by date and time,
 * splits it by product, and passes each product's rows to CalculateProductMojudis. That method
 * walks the rows in order, carrying a running remaining quantity and a weighted-average unit
 * price. Buy rows fill the Event fields and sell rows fill the BT fields, which is how the running
 * calculation tells incoming from outgoing.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Microsoft.EntityFrameworkCore;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Entities;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService : IMojudiService
    {

        /// <summary>
        /// Because this is an iterator, none of the repository queries run until the caller starts
        /// enumerating.
        /// </summary>
        public IEnumerable<MojudiDto> GetWarehouseMojudi(MojudiFindRequest request)
        {
            // With no warehouse in the request, the caller gets an empty sequence rather than
            // stock for every warehouse.
            if (!request.WarehouseId.HasValue)
                yield break;

            // The rows are loaded into memory with ToList, and the grouping and quantity sums run
            // on the client.
            var buys = tradeRepository.GetBuyMojudisQueryable(request)
                .ToList()
                .GroupBy(
                        a => new { a.WarehouseId, a.ProductId },
                        (a, g) => new MojudiDto
                        {
                            WarehouseId = a.WarehouseId,
                            ProductId = a.ProductId,
                            Mojudi = g.Sum(d => d.Quantity)
                        }
                    );

            var sells = tradeRepository.GetSellMojudisQueryable(request)
                .ToList()
                .GroupBy(
                        a => new { a.WarehouseId, a.ProductId },
                        (a, g) => new MojudiDto
                        {
                            WarehouseId = a.WarehouseId,
                            ProductId = a.ProductId,
                            Mojudi = g.Sum(d => d.Quantity)
                        }
                    );

            // Products are kept as entities here, with their base unit loaded, so the yielded rows
            // carry the full Product.
            var fpMojudis = tradeRepository.GetFpMojudisQueryable(request)
                .Include(a => a.Product)
                .ThenInclude(a => a.BaseUnit)
                .ToList()
                .GroupBy(
                        a => new { a.Warehouse, a.Product },
                        (a, g) => new MojudiDto
                        {
                            Warehouse = a.Warehouse,
                            Product = a.Product,
                            Mojudi = g.Sum(d => d.Quantity)
                        }
                    );

            // Only products that have an opening-quantity group are yielded; a product with buys
            // or sells but no such group does not appear.
            foreach (var fpMojudi in fpMojudis)
            {
                // A missing buy or sell group counts as zero. For example, opening 10, buys 5 and
                // sells 3 give 12. Buys and sells are matched on ProductId only, and the first
                // match is taken.
                yield return new MojudiDto
                {
                    Mojudi = fpMojudi.Mojudi +
                        (buys.FirstOrDefault(a => a.ProductId == fpMojudi.Product.Id)?.Mojudi ?? 0) -
                        (sells.FirstOrDefault(a => a.ProductId == fpMojudi.Product.Id)?.Mojudi ?? 0),
                    Product = fpMojudi.Product
                };
            }
        }

        /// <summary>
        /// Returns one list per product, each in chronological order, with running remain values
        /// filled in by CalculateProductMojudis.
        /// </summary>
        public List<List<ProductMojudiDto>> GetRialiProductMojudis(MojudiFindRequest request)
        {
            var fpMojudis = GetProductFpMojudis(request);

            // Buy rows record the incoming quantity, price and total in the Event fields, and they
            // leave the BT fields unset.
            var buys = tradeRepository.GetBuyMojudisQueryable(request)
                .OrderBy(a => a.BuyFactor.Date)
                .Include(a => a.Warehouse)
                .Include(a => a.Product)
                .ThenInclude(a => a.Cat)
                .Select(a => new ProductMojudiDto
                {
                    TransactionType = "قبض خرید",
                    TransactionUId = a.BuyFactor.UId,
                    Product = a.Product,
                    Warehouse = a.Warehouse,
                    EventQuantity = a.Quantity,
                    EventPrice = a.Price,
                    EventTotalPrice = a.TotalPrice,
                    Date = a.BuyFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                    Time = a.BuyFactor.Time
                })
                .ToList();

            // Sell rows record the outgoing amounts in the BT fields, so their EventQuantity stays
            // at its default.
            var sells = tradeRepository.GetSellMojudisQueryable(request)
                .OrderBy(a => a.SellFactor.Date)
                .Include(a => a.Warehouse)
                .Include(a => a.Product)
                .ThenInclude(a => a.Cat)
                .Select(a => new ProductMojudiDto
                {
                    TransactionType = "قبض فروش",
                    TransactionUId = a.SellFactor.UId,
                    Product = a.Product,
                    Warehouse = a.Warehouse,
                    BTQuantity = a.Quantity,
                    BTPrice = a.Price,
                    BTTotalPrice = a.TotalPrice,
                    Date = a.SellFactor.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                    Time = a.SellFactor.Time
                })
                .ToList();

            var productMojudis = new List<ProductMojudiDto>();
            productMojudis.AddRange(fpMojudis);
            productMojudis.AddRange(buys);
            productMojudis.AddRange(sells);

            // Dates were stored as Shamsi strings, so they are converted back to Miladi for a true
            // chronological sort. Time breaks ties within a day.
            var sortedProductMojudis = productMojudis
                .OrderBy(a => a.Date.ConvertShamsiToMiladi())
                .ThenBy(a => a.Time)
                .ToList();

            var groupedProductMojudis = new List<List<ProductMojudiDto>>();
            foreach (var item in sortedProductMojudis)
            {
                // Rows are grouped by Product, and each group keeps the date order of
                // sortedProductMojudis. A product's group is created by its earliest entry.
                if (!groupedProductMojudis.Any(a => a.Any(x => x.Product == item.Product)))
                    groupedProductMojudis.Add(new List<ProductMojudiDto> { item });
                else
                    groupedProductMojudis.Single(a => a.Any(x => x.Product == item.Product)).Add(item);
            }
            

            // The running totals depend on row order, so each group must already be sorted before
            // it is passed in.
            for (int i = 0; i < groupedProductMojudis.Count; i++)
            {
                var currentMojudi = groupedProductMojudis[i];
                currentMojudi = CalculateProductMojudis(currentMojudi.ToList());
            }

            return groupedProductMojudis;
        }

        /// <summary>
        /// Computes a running balance over rows of one product. Each row's remaining values derive
        /// from the row before it.
        /// </summary>
        private List<ProductMojudiDto> CalculateProductMojudis(List<ProductMojudiDto> results)
        {


            for (int i = 0; i < results.Count; i++)
            {
                var res = results[i];
                // The first row has no predecessor, so it seeds the balance from its own
                // quantities and its own unit price.
                if (i == 0)
                {
                    res.RemainQuantity = res.EventQuantity - res.BTQuantity;
                    res.RemainPrice = res.EventPrice;
                }
                else
                {
                    // An incoming row re-averages the price. For example, 10 units at 100 followed
                    // by a buy of 5 units totalling 600 gives 15 units at (1000 + 600) / 15 ≈
                    // 106.67.
                    if (res.EventQuantity > 0)
                    {
                        res.RemainQuantity = results[i - 1].RemainQuantity + res.EventQuantity - res.BTQuantity;
                        res.RemainPrice = ((results[i - 1].RemainQuantity * results[i - 1].RemainPrice) + res.EventTotalPrice) / res.RemainQuantity;
                    }
                    else
                    {
                        // A row without an incoming quantity, such as a sale, reduces the quantity
                        // but keeps the previous average price.
                        res.RemainQuantity = results[i - 1].RemainQuantity + res.EventQuantity - res.BTQuantity;
                        res.RemainPrice = results[i - 1].RemainPrice;
                    }
                }
            }

            return results;
        }
    }
}
