/*
 * Builds a stock ledger for each product. Rows for opening balances, buys, productions, sales,
 * components, warehouse documents, transfers and returns are gathered according to the request's
 * filters, cut to whole days, filtered from the start date and ordered by date and time. Each
 * product's rows are then walked in order to keep a running quantity and a moving average cost:
 * inputs add to the value brought in, and outputs take out quantity times the current average.
 * Each product becomes one numbered group with its name, category and input and output totals.
 */
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Mapster;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService : IMojudiService
    {
        /// <summary>
        /// Each source is awaited before the next. A null TransactionType includes every source;
        /// otherwise only the matching one is included.
        /// </summary>
        public async Task<List<GroupMojudiDto>> GetMojudi(MojudiFindRequest request, Dictionary<int, double> warehouses, Dictionary<int, double> floatItems)
        {
            var result = new List<GroupMojudiDto>();
            var items = new List<SimpleProductMojudiDto>();
            // Opening rows are always fetched, even when another type is requested, because each
            // product's first-period amount below is taken from them.
            var fpItems = await tradeRepository.GetFpMojudiForMojudi(request);
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.FirstPeriod)
            {
                items.AddRange(fpItems);
            }

            if (request.TransactionType == null || request.TransactionType == TransactionTypes.BuyFactor)
            {
                items.AddRange(await tradeRepository.GetBuyFactorsForMojudi(request));
            }
            // Production and component rows are skipped whenever a float item is requested, and
            // transfers also need a warehouse.
            if (request.FloatItemId == null && (request.TransactionType == null || request.TransactionType == TransactionTypes.FinalProduct))
            {
                items.AddRange(await productionService.GetProductionsForMojudi(request));
            }
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.SellFactor)
            {
                items.AddRange(await tradeRepository.GetSellFactorsForMojudi(request));
            }
            if (request.FloatItemId == null && (request.TransactionType == null || request.TransactionType == TransactionTypes.Component))
            {
                items.AddRange(await productionService.GetComponentsForMojudi(request));
            }
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.WarehouseFactor)
            {
                items.AddRange(await tradeRepository.GetWarehouseFactorsForMojudi(request));
            }
            if (request.FloatItemId == null && request.WarehouseId != null && (request.TransactionType == null || request.TransactionType == TransactionTypes.WarehouseTransferInput))
            {
                items.AddRange(await tradeRepository.GetWarehouseTransfersForMojudi(request));
            }
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.BackOfSell)
            {
                items.AddRange(await tradeRepository.GetBackOfSellsForMojudi(request));
            }
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.BackOfBuy)
            {
                items.AddRange(await tradeRepository.GetBackOfBuysForMojudi(request));
            }
            // No transaction type selects this source, so it appears only in the unfiltered
            // ledger.
            if (request.TransactionType == null)
            {
                items.AddRange(await tradeRepository.GetAnbargardaniForMojudi(request));
            }

            // Dropping the time of day makes the FromDate filter and the date ordering work on
            // whole days; ordering within a day falls to Time.
            items.ForEach(a =>
            {
                if (a.Date is not null)
                    a.Date = a.Date.Value.Date;
            });

            // The query is lazy and runs in the foreach below. Rows without a date pass the filter
            // and, since null sorts first, lead their product. FromDate.Value is read for every
            // dated row, so FromDate must be set whenever such rows exist.
            var grouped = items
                .AsQueryable()
                .ProjectToType<ItemMojudtiDto>()
                .Where(a => a.Date == null || a.Date.GetValueOrDefault().Date >= request.FromDate.Value.Date)
                .GroupBy(a => a.ProductId)
                .Select(a => a
                    .OrderBy(b => b.Date)
                    .ThenBy(a => a.Time)
                    .ToList());

            // Ids come from all gathered rows, including rows the date filter drops.
            var lstProducts = GetAllProducts(new MojudiFindRequest
            {
                ProductIds = items.Select(a => a.ProductId).ToList()
            });
            foreach (var productItems in grouped)
            {
                var prodItems = new List<ProductItemMojudiDto>();
                // This is the sum of quantity times price over the product's opening rows, a value
                // rather than a count, and it is copied onto every row.
                var firstPeriodQuantity = fpItems.Where(a => a.ProductId == productItems.FirstOrDefault().ProductId).Sum(a => a.Quantity * a.Price);
                // totalBuyPrice holds the value brought in, totalBuyAndCostPrice the cost taken
                // out at average price, and totalQuantity the running balance; avgPrice carries
                // over from row to row.
                var totalBuyPrice = 0D;
                var totalBuyAndCostPrice = 0D;
                var totalSellPrice = 0D;
                var totalQuantity = 0D;
                var avgPrice = 0D;
                for (int i = 0; i < productItems.Count; i++)
                {
                    var element = productItems.ElementAt(i);

                    // A positive transfer quantity marks the row as an input, while a negative one
                    // keeps its mapped direction. Every quantity is then made positive, so
                    // direction lives only in IsInput.
                    if(element.TransactionType == TransactionTypes.WarehouseTransferInput)
                    {
                        if(element.Quantity > 0)
                        {
                            element.IsInput = true;

                        }else
                        {
                            element.Quantity = Math.Abs(element.Quantity);
                        }
                    }
                    element.Quantity = Math.Abs(element.Quantity);

                    if (element.IsInput)
                    {
                        if (element.TransactionType == TransactionTypes.BuyFactor)
                        {
                            // Buys are valued net of discount. For example, 10 at 100 with 5 off
                            // adds 950, and the row price becomes 95.
                            totalBuyPrice += element.Quantity * (element.Price - element.Discount);
                            element.Price = Math.Abs(element.Price - element.Discount);
                        }
                       
                        else if (element.TransactionType == TransactionTypes.BackOfSell)
                        {
                             // A sales return is priced at the previous row's price; a return
                             // that is the first row of its product (i = 0) keeps its own price.
                             element.Price = i > 0 ? productItems.ElementAt(i-1).Price : element.Price;
                                totalBuyPrice += (element.Quantity * element.Price);
                        }else
                        {
                            // Other inputs, transfers included, add quantity times their own
                            // price.
                            totalBuyPrice += (element.Quantity * element.Price);

                        }
                    }
                    else
                    {
                        if (element.TransactionType != TransactionTypes.WarehouseTransferInput)
                        {
                            // The average is refreshed before each output; while the balance is
                            // zero or below, the previous average is kept.
                            avgPrice = totalQuantity <= 0 ? avgPrice : (totalBuyPrice - totalBuyAndCostPrice) / totalQuantity;
                        }
                        // With IsFactorIndex, and on the first row, the price is the net sale
                        // price; otherwise the row takes the previous row's average.
                        element.Price = (request.IsFactorIndex == true || i == 0 ? element.Price - element.Discount : prodItems[i - 1].AvgPrice);
                        // Buys of 10 at 100 and 10 at 130 give an average of 2300/20 = 115.
                        // Selling 5 then takes out 575, which leaves 1725 over 15 units, still
                        // 115.
                        totalBuyAndCostPrice += (element.Quantity) * avgPrice;
                    }
                    totalQuantity += element.IsInput ? element.Quantity : -element.Quantity;
                    // Transfers never refresh the average, so a transfer's value only counts once
                    // a later row refreshes it.
                    if (element.TransactionType != TransactionTypes.WarehouseTransferInput)
                        if (element.IsInput)
                        {
                            avgPrice = totalQuantity <= 0 ? avgPrice : (totalBuyPrice - totalBuyAndCostPrice) / totalQuantity;
                        }

                    var pr = new ProductItemMojudiDto
                    {
                        MojudiItem = element,
                        IsInput = element.IsInput,
                        AvgPrice = avgPrice,
                        Mojudi = totalQuantity,
                        FirstPeriodQuantity = firstPeriodQuantity,
                        Price = element.Price
                    };
                    // This is the balance before this row; the first row leaves it unset.
                    if (i != 0)
                        pr.PrePeriodQuantity = prodItems[i - 1].Mojudi;
                    // One entry is added per element, so Row is i + 1 and prodItems[i - 1] is
                    // always the previous element's row.
                    pr.Row = prodItems.Count + 1;
                    pr.Quantity = element.Quantity;
                    prodItems.Add(pr);
                }
                // Runs after the walk, turning each output price into that price minus the row's
                // average. For example, a sale at 150 with IsFactorIndex and an average of 115
                // shows 35.
                prodItems.ForEach(a =>
                {
                    if (!a.IsInput)
                        a.Price = a.Price - a.AvgPrice;
                });
                // GroupBy never yields an empty group. An id missing from the product list leaves
                // the name and category null and the UId 0.
                var product = lstProducts.FirstOrDefault(a => a.Id == productItems.First().ProductId);
                result.Add(new GroupMojudiDto
                {
                    ProductId = productItems.FirstOrDefault()?.ProductId ?? 0,
                    Items = prodItems,
                    Row = result.Count + 1,
                    ProductName = product?.Name,
                    CatName = product?.Cat?.Name,
                    ProductUId = product?.UId ?? 0,
                    InputQuantity = prodItems.Where(a => a.IsInput).Sum(x => x.Quantity),
                    OutputQuantity = prodItems.Where(a => !a.IsInput).Sum(x => x.Quantity)
                });
            }

            // Groups follow the order in which product ids first appear among the gathered rows.
            return result;
        }
    }
}
