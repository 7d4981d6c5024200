/*
 * Computes weighted moving-average prices per product from transaction rows that the trade
 * repository returns, and net quantities per product from many repository queries. GetAvgPrices,
 * GetProductAverages and GetCorrectionAvgPrices sort the rows by date and time, group them by
 * ProductId and run the same running-total loop over each group. Rows with IsMajor add quantity
 * and value, and the other rows remove quantity valued at the current average, tracked in
 * totalHesabs. The three methods return a final average per product, the last average per calendar
 * day, or one record per row. The loops write back into the DTOs they read, for example AvgPrice
 * on WarehouseFactorIn rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Repositories.Production.Contracts;
using Velviria.Modules.Trade.Data.Models.Dto;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Trade;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Service.Contracts;
using AvgPriceRequest = Velviria.Modules.Trade.Data.Models.Dto.AvgPriceRequest;

namespace Velviria.Modules.Trade.Data.Service;

public class AvgPriceService : IAvgPriceService
{
    private readonly ISharedProductionRepository productionRepository;
    private readonly ITradeRepository tradeRepository;

    public AvgPriceService(
        ITradeRepository tradeRepository,
        ISharedProductionRepository productionRepository)
    {
        this.tradeRepository = tradeRepository;
        this.productionRepository = productionRepository;
    }

    public async Task<Dictionary<int, double>> GetAvgPrices(AvgPriceRequest req)
    {
        var result = new Dictionary<int, double>();

        // Rows are ordered by calendar day, then Time, before grouping. LINQ GroupBy keeps source
        // order inside each group, so each group is chronological for its product.
        var grouped = (await GetAvgArticles(req))
                      .OrderBy(a => a.Date.GetValueOrDefault().Date).ThenBy(a => a.Time)
                      .ToList()
                      .GroupBy(a => a.ProductId)
                      .Select(a => a.ToList()).ToList();

        foreach (var group in grouped.ToList())
        {
            // Worked example: buy 10 at 5 gives totalMajors 50, totalOut 10 and outAvg 5. An
            // outgoing 4 adds 4*5=20 to totalHesabs and leaves totalOut at 6. Buying 6 at 8 gives
            // totalMajors 98, totalOut 12 and outAvg (98-20)/12 = 6.5.
            double totalMajors = 0, totalHesabs = 0, totalOut = 0, outAvg = 0;
            foreach (var a in group)
            {
                // WarehouseFactorIn rows are re-priced at the running average so far, replacing
                // their own AvgPrice on the DTO before it is counted.
                if (a.TransactionType == TransactionTypes.WarehouseFactorIn)
                {
                    a.AvgPrice = Convert.ToDecimal(outAvg);
                }

                // Signs are dropped so direction comes only from IsMajor in the totals below.
                a.Quantity = Math.Abs(a.Quantity);
                a.AvgPrice = Math.Abs(a.AvgPrice);

                if (a.IsMajor)
                {
                    if (a.TransactionType == TransactionTypes.FactorReturn)
                    {
                        // For FactorReturn rows the Discount is taken off the line value before it
                        // joins totalMajors.
                        totalMajors += (double)((a.Quantity * a.AvgPrice) - a.Discount);
                    }
                    else
                    {
                        totalMajors += (double)(a.Quantity * a.AvgPrice);
                    }
                }
                else
                {
                    // The average is refreshed before valuing an outgoing row. When nothing is on
                    // hand (totalOut not positive), or totalHesabs already exceeds totalMajors,
                    // the previous outAvg is kept.
                    outAvg = totalOut > 0 && totalMajors >= totalHesabs ? (totalMajors - totalHesabs) / totalOut : outAvg;

                    totalHesabs += (double)a.Quantity * outAvg;
                }

                totalOut += (double)(a.IsMajor ? a.Quantity : -a.Quantity);

                if (a.IsMajor)
                {
                    // After an incoming row the average takes in the new value. The same guard
                    // keeps the old value instead of dividing by zero or going negative.
                    outAvg = totalOut > 0 && totalMajors >= totalHesabs ? (totalMajors - totalHesabs) / totalOut : outAvg;
                }
            }

            // Each group holds one ProductId, so Add gets unique keys. The stored value is the
            // average after the group's last row.
            result.Add(group.First().ProductId, outAvg);
        }

        return result;
    }

    /// <summary>
    /// Fetches the raw rows from the trade repository. Callers can pass the result to
    /// GetProductAverages to avoid fetching twice.
    /// </summary>
    public async Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req)
    {
        return await tradeRepository.GetAvgArticles(req);
    }

    public async Task<Dictionary<int, Dictionary<DateTime, decimal>>> GetProductAverages(AvgPriceRequest req,
                                                                                         IEnumerable<
                                                                                             ProductAvgPriceDto>?
                                                                                             articles = null)
    {
        var finalResult = new Dictionary<int, Dictionary<DateTime, decimal>>();

        // A non-null articles argument is used as given, without a new repository call.
        var localArticles = articles ?? await GetAvgArticles(req);

        localArticles = localArticles.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();

        // Grouping by an anonymous type with only ProductId gives the same groups as grouping by
        // ProductId itself.
        var grouped = localArticles.GroupBy(a => new { a.ProductId }).Select(a => a.ToList()).ToList();

        foreach (var group in grouped.ToList())
        {
            var productId = group.First().ProductId;
            var result = new Dictionary<DateTime, decimal>();

            double avgPrice = 0, totalMajors = 0, totalHesabs = 0, totalOut = 0;
            foreach (var a in group.ToList())
            {
                if (a.TransactionType == TransactionTypes.WarehouseFactorIn)
                {
                    a.AvgPrice = Convert.ToDecimal(avgPrice);
                }

                if (a.IsMajor)
                {
                    if (a.TransactionType == TransactionTypes.FactorReturn)
                    {
                        totalMajors += (double)((a.Quantity * a.AvgPrice) - a.Discount);
                    }
                    else
                    {
                        totalMajors += (double)(a.Quantity * a.AvgPrice);
                    }
                }
                else
                {
                    // An outgoing row with nothing counted so far is valued at 0.
                    avgPrice = totalOut == 0 ? 0 : (totalMajors - totalHesabs) / totalOut;
                    totalHesabs += (double)a.Quantity * avgPrice;
                }

                totalOut += (double)(a.IsMajor ? a.Quantity : -a.Quantity);

                if (a.IsMajor)
                {
                    // Any running quantity below 1 sets the average to 0 rather than dividing by a
                    // small or negative total.
                    avgPrice = totalOut < 1 ? 0 : (totalMajors - totalHesabs) / totalOut;
                }

                // Skips values at or above decimal.MaxValue and NaN, which the decimal cast below
                // cannot represent. Such a row leaves the day's entry unchanged.
                if (!(avgPrice < (double)decimal.MaxValue))
                {
                    continue;
                }

                // Rows are chronological, so each calendar day ends up holding the average after
                // its last row that passed the check above.
                if (!result.ContainsKey(a.Date.GetValueOrDefault().Date))
                {
                    result.Add(a.Date.GetValueOrDefault().Date, (decimal)avgPrice);
                }
                else
                {
                    result[a.Date.GetValueOrDefault().Date] = (decimal)avgPrice;
                }
            }

            if (!finalResult.ContainsKey(productId))
            {
                finalResult.Add(productId, result);
            }
            else
            {
                finalResult[productId] = result;
            }
        }

        return finalResult;
    }

    /// <summary>
    /// Builds a signed net quantity per product. Results from fp, buys, productions, transfers,
    /// backOfSells and anbargardanis are added. Results from sells, components, warehouseFactors
    /// and backOfBuys are subtracted.
    /// </summary>
    public async Task<Dictionary<int, decimal>> GetProductMojudis(AvgPriceRequest avgPriceRequest)
    {
        var fp = await tradeRepository.GetFPMojudis(avgPriceRequest);
        var buys = await tradeRepository.GetBuyArticleMojudis(avgPriceRequest);
        // The production repository takes a different AvgPriceRequest type. Only EndDate,
        // ProductIds, WarehouseId and VariableValues are copied into it.
        var productions = await productionRepository.GetProductionMojudis(new Velviria.Models.Dtos.AvgPriceRequest
        {
            EndDate = avgPriceRequest.EndDate,
            ProductIds = avgPriceRequest.ProductIds,
            WarehouseId = avgPriceRequest.WarehouseId,
            VariableValues = avgPriceRequest.VariableValues
        });

        var sells = await tradeRepository.GetSellArticleMojudis(avgPriceRequest);
        var components = await productionRepository.GetSimpleComponentMojudis(new Velviria.Models.Dtos.AvgPriceRequest
        {
            EndDate = avgPriceRequest.EndDate,
            ProductIds = avgPriceRequest.ProductIds,
            WarehouseId = avgPriceRequest.WarehouseId,
            VariableValues = avgPriceRequest.VariableValues
        });

        var warehouseFactors = await tradeRepository.GetWarehouseFactorArticleMojudis(avgPriceRequest);
        var transfers = await tradeRepository.GetWarehouseTransfersForMojudi(avgPriceRequest);
        var backOfBuys = await tradeRepository.GetBackOfBuysForMojudis(avgPriceRequest);
        var backOfSells = await tradeRepository.GetBackOfSellsForMojudis(avgPriceRequest);
        var anbargardanis = await tradeRepository.GetAnbargardaniForMojudis(avgPriceRequest);

        var list = new List<MojudiItem>();

        foreach (var item in fp)
        {
            // Each item's Key is taken as the product id, and its Sum() is the quantity that
            // source contributes.
            list.Add(new MojudiItem(item.Key, item.Sum()));
        }

        foreach (var item in buys)
        {
            list.Add(new MojudiItem(item.Key, item.Sum()));
        }

        foreach (var item in productions)
        {
            list.Add(new MojudiItem(item.Key, item.Sum()));
        }

        foreach (var item in sells)
        {
            list.Add(new MojudiItem(item.Key, -item.Sum()));
        }

        foreach (var item in components)
        {
            list.Add(new MojudiItem(item.Key, -item.Sum()));
        }

        foreach (var item in warehouseFactors)
        {
            list.Add(new MojudiItem(item.Key, -item.Sum()));
        }

        foreach (var item in transfers)
        {
            list.Add(new MojudiItem(item.Key, item.Sum()));
        }

        foreach (var item in backOfBuys)
        {
            list.Add(new MojudiItem(item.Key, -item.Sum()));
        }

        foreach (var item in backOfSells)
        {
            list.Add(new MojudiItem(item.Key, item.Sum()));
        }

        foreach (var item in anbargardanis)
        {
            list.Add(new MojudiItem(item.Key, item.Sum()));
        }

        // All the signed parts are summed per product id. A product that appears in none of the
        // sources has no entry.
        return list.GroupBy(a => a.productId).ToDictionary(g => g.Key, v => v.Sum(x => x.quantity));
    }

    /// <summary>
    /// Returns one AvgCorrectionDto per transaction, with the running average after that
    /// transaction, between the optional from and until bounds.
    /// </summary>
    public async Task<IEnumerable<AvgCorrectionDto>> GetCorrectionAvgPrices(IEnumerable<int> productIds, DateTime? from,
                                                                            DateTime? until)
    {
        var req = new AvgPriceRequest
        {
            ProductIds = productIds,
            EndDate = until,
            StartDate = from
        };

        var articles = await GetAvgArticles(req);
        articles = articles.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();
        foreach (var a in articles)
        {
            if (a.Date.HasValue)
            {
                if (a.Time.HasValue)
                {
                    // The Time ticks are added onto Date so each row carries a full timestamp.
                    // Ordering already ran on Date and Time separately.
                    a.Date = a.Date.Value.AddTicks(a.Time.Value.Ticks);
                }
            }
        }

        var grouped = articles.GroupBy(a => a.ProductId).Select(a => a.ToList());
        // Rows are reordered within each product before averaging, so the running quantity dips
        // below zero less often.
        grouped = NormalizeTransactions(grouped);
        List<AvgCorrectionDto> result = new();
        foreach (var group in grouped)
        {
            double avgPrice = 0, totalMajors = 0, totalHesabs = 0, totalOut = 0;
            foreach (var a in group.ToList())
            {
                if (a.TransactionType == TransactionTypes.WarehouseFactorIn)
                {
                    a.AvgPrice = Convert.ToDecimal(avgPrice);
                }

                a.Quantity = Math.Abs(a.Quantity);
                a.AvgPrice = Math.Abs(a.AvgPrice);
                if (a.IsMajor)
                {
                    if (a.TransactionType == TransactionTypes.FactorReturn)
                    {
                        totalMajors += (double)((a.Quantity * a.AvgPrice) - a.Discount);
                    }
                    else
                    {
                        totalMajors += (double)(a.Quantity * a.AvgPrice);
                    }
                }
                else
                {
                    // Same guard as GetAvgPrices. With nothing on hand, or totalHesabs above
                    // totalMajors, the previous average carries forward.
                    avgPrice = totalOut <= 0 || totalMajors < totalHesabs
                                   ? avgPrice
                                   : (totalMajors - totalHesabs) / totalOut;
                    totalHesabs += (double)a.Quantity * avgPrice;
                }

                totalOut += (double)(a.IsMajor ? a.Quantity : -a.Quantity);

                if (a.IsMajor)
                {
                    avgPrice = totalOut <= 0 || totalMajors < totalHesabs
                                   ? avgPrice
                                   : (totalMajors - totalHesabs) / totalOut;
                }

                result.Add(new AvgCorrectionDto
                {
                    AvgPrice = a.TransactionType == TransactionTypes.WarehouseFactorOut ? a.AvgPrice : Convert.ToDecimal(avgPrice),
                    Date = a.Date,
                    ProductId = a.ProductId,
                    TxId = a.TxId,
                    TxType = a.TransactionType
                });
            }
        }

        return result;
    }

    /// <summary>
    /// For each product list, tracks the running quantity. When it goes negative at row j, the
    /// method looks for a later IsMajor row on the same calendar day whose Time is not earlier and
    /// swaps the two. Example: in 5, out 8 at 10:00, in 4 at 11:00 becomes in 5, in 4, out 8, so
    /// the running totals are 5, 9, 1. The lists are reordered in place and returned.
    /// </summary>
    private IEnumerable<List<ProductAvgPriceDto>> NormalizeTransactions(IEnumerable<List<ProductAvgPriceDto>> groupedList)
    {
        List<List<ProductAvgPriceDto>> newGroupedList = new();

        for (var i = 0; i < groupedList.Count(); i++)
        {
            decimal inventory = default;
            List<ProductAvgPriceDto> transactions = groupedList.ElementAt(i);

            for (var j = 0; j < transactions.Count; j++)
            {
                ProductAvgPriceDto transaction = transactions[j];

                inventory += transaction.IsMajor ? transaction.Quantity : -transaction.Quantity;

                if (inventory < 0)
                {
                    // The search starts after j, so only later rows are moved forward. If either
                    // Time is null, the lifted >= comparison is false and that row is not a
                    // candidate.
                    var positiveQuantityTx = transactions.FindIndex(
                        startIndex: j + 1,
                        match: a =>
                            a.Date.GetValueOrDefault().Date ==
                            transaction.Date.GetValueOrDefault().Date
                            && a.IsMajor == true
                            && a.Time >= transaction.Time);

                    if (positiveQuantityTx != -1)
                    {
                        // swap negative transaction with positive transaction
                        var tx = transactions[j];
                        transactions[j] = transactions[positiveQuantityTx];
                        transactions[positiveQuantityTx] = tx;

                        // recalculate new inventory
                        inventory = default;

                        // Only positions 0 to j are summed to check whether the swap made the
                        // prefix non-negative.
                        for (var k = 0; k <= j; k++)
                        {
                            ProductAvgPriceDto swappedTransaction = transactions[k];
                            inventory += swappedTransaction.IsMajor ? swappedTransaction.Quantity : -swappedTransaction.Quantity;
                        }

                        if (inventory < 0)
                        {
                            // If the swap still leaves a negative total, this product's scan ends.
                            // The rest of the list stays in its current order.
                            break;
                        }

                        // After a successful swap the scan restarts from the first transaction
                        // with the stock back at zero, because the swap can change the running
                        // stock of every position before it.
                        inventory = default;
                        // Setting -1 makes the loop increment restart the scan at index 0.
                        j = -1;
                    }
                }
            }

            newGroupedList.Add(transactions);
        }

        return newGroupedList;
    }

    /// <summary>
    /// Pairs a product id with one signed quantity contribution. GetProductMojudis sums these per
    /// product.
    /// </summary>
    private record MojudiItem(int productId, decimal quantity);
}
