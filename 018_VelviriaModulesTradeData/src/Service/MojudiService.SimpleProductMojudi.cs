/*
 * Builds a running quantity and average-price ledger for one query from many transaction sources.
 * Each source list is fetched from tradeRepository or productionService only when
 * request.TransactionType is unset or equals that source's type, and some sources also depend on
 * FloatItemId and WarehouseId. The fetched rows are merged, rows dated before FromDate are folded
 * into one opening row, and the rest are sorted by date, time and type. Warehouse and float names
 * are then filled in from the passed lists. A single ordered pass accumulates quantity, value and
 * average price, and each output row relies on the totals left by the rows before it, so the sort
 * order decides every figure.
 */
using Velviria.Models.Base;
using Velviria.Models.Dtos;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Entities;
using Velviria.Libs.Data;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService: IMojudiService
    {

        /// <summary>
        /// warehouses and floatItems serve only as name lookups. The result holds one
        /// ProductItemMojudiDto for each kept row, in sorted order, with Row numbered from 1.
        /// </summary>
        public async Task<List<ProductItemMojudiDto>> GetSimpleProductMojudi(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems)
        {
            // Every source list starts empty, so the AddRange calls below also work for sources
            // that were not fetched.
            List<SimpleProductMojudiDto> fpMojudis = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> buys = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> products = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> sells = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> components = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> warehouseFactors = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> warehouseTransfers = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> backOfSells = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> backOfBuys = new List<SimpleProductMojudiDto>();
            List<SimpleProductMojudiDto> anbargardani = new List<SimpleProductMojudiDto>();
            if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.Kharid)
            {
                // Materialized into a list so that Any and AddRange can run over it without
                // enumerating the repository result again.
                fpMojudis = (await tradeRepository.GetFpMojudiForMojudi(request)).ToList();
            }
            if (!request.TransactionType.HasValue)
            {
                // Anbargardani rows are fetched only when no TransactionType filter is given at
                // all.
                anbargardani = await tradeRepository.GetAnbargardaniForMojudi(request);
            }
            if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.Kharid)
            {
                buys = await tradeRepository.GetBuyFactorsForMojudi(request);
            }
            // Production rows, and the component rows below, are skipped whenever a FloatItemId is
            // requested.
            if (!request.FloatItemId.HasValue)
            {
                if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.MahsoolatTaved)
                {
                    products = await productionService.GetProductionsForMojudi(request);
                }
            }
            if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.FoorushKala)
            {
                sells = await tradeRepository.GetSellFactorsForMojudi(request);
            }

            if (!request.FloatItemId.HasValue)
            {
                if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.ModreficationFi)
                {
                    components = await productionService.GetComponentsForMojudi(request);
                }
            }
            if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.BargardanHavale)
            {
                warehouseFactors = await tradeRepository.GetWarehouseFactorsForMojudi(request);
            }

            if (!request.FloatItemId.HasValue)
            {
                // Warehouse transfers need both an unset FloatItemId and a set WarehouseId.
                if (request.WarehouseId.HasValue)
                {
                    if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.EntegalAnbar)
                    {
                        warehouseTransfers = await tradeRepository.GetWarehouseTransfersForMojudi(request);
                    }
                }
            }
            if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.BargardanForosh)
            {
                backOfSells = await tradeRepository.GetBackOfSellsForMojudi(request);
            }
            if (!request.TransactionType.HasValue || request.TransactionType == TransactionTypes.BargardanKharid)
            {
                backOfBuys = await tradeRepository.GetBackOfBuysForMojudi(request);
            }
            //Grouping and Ordering and Filling
            List<SimpleProductMojudiDto> allItems = new List<SimpleProductMojudiDto>();
            if (fpMojudis.Any())
            {
                allItems.AddRange(fpMojudis);
            }
            // The order of AddRange matters only for ties: LINQ OrderBy is stable, so rows equal
            // on date, time and type keep this order.
            allItems.AddRange(buys);
            allItems.AddRange(products);
            allItems.AddRange(sells);
            allItems.AddRange(components);
            allItems.AddRange(warehouseFactors);
            allItems.AddRange(warehouseTransfers);
            allItems.AddRange(backOfSells);
            allItems.AddRange(backOfBuys);
            allItems.AddRange(anbargardani);
            // Everything dated before FromDate, apart from the Mojudi rows, is folded into one
            // carried-forward balance row so the ledger starts with the correct quantity. Rows
            // without a date count as the default date and fall here whenever FromDate is set. An
            // empty FromDate counts as the default date too: nothing falls here, every row is kept.
            List<SimpleProductMojudiDto> rowsBeforeFromDate = allItems.Where(a => a.Date.GetValueOrDefault().Date < request.FromDate.GetValueOrDefault().Date && a.TransactionType != TransactionTypes.Mojudi).ToList();
            if (rowsBeforeFromDate.Any())
            {
                // Inputs add and outputs subtract; for example, inputs of 10 and 4 and an output
                // of 6 give 8, so the row becomes an input of 8. A net of 0 produces an output row
                // with quantity 0.
                var netQuantity = rowsBeforeFromDate.Where(a => a.IsInput).Sum(a => a.Quantity) - rowsBeforeFromDate.Where(a => !a.IsInput).Sum(a => a.Quantity);
                var openingRow = new SimpleProductMojudiDto()
                {
                    Date = request.FromDate.Value.Date,
                    IsInput = netQuantity > 0,
                    Quantity = Math.Abs(netQuantity),
                    TransactionType = TransactionTypes.MojudiAvalDore
                };
                allItems.Add(openingRow);

            }
            // Rows before FromDate are dropped here because the opening row, dated FromDate,
            // already carries their net. Mojudi rows are kept whatever their date, and rows on the
            // same date and time are ordered by the TransactionType enum value.
            List<SimpleProductMojudiDto> sorting = allItems.Where(a => (a.TransactionType == TransactionTypes.Mojudi ? true : a.Date.GetValueOrDefault().Date >= request.FromDate.GetValueOrDefault().Date)).OrderBy(a => a.Date.GetValueOrDefault().Date).ThenBy(a => a.Time).ThenBy(a => a.TransactionType).ToList();
            sorting.ForEach(a =>
            {
                // The name stays null when the id is not positive or no entry matches, and each
                // row does a linear search.
                a.FloatName = a.FloatItemId > 0 ? floatItems.FirstOrDefault(x=>x.Id==a.FloatItemId)?.Name : null;
                a.WarehouseName = a.WarehouseId > 0 ? warehouses.FirstOrDefault(x=> x.Id==a.WarehouseId)?.Name : null;
            });
            // ProductUId is filled from ProductId, not from a separate unique id.
            List<ItemMojudtiDto> orderedList = sorting.Select(a => new ItemMojudtiDto()
            {
                Discount = a.Discount,
                Date = a.Date,
                FloatItemId = a.FloatItemId,
                FloatName = a.FloatName,
                WarehouseName = a.WarehouseName,
                IsInput = a.IsInput,
                Price = a.Price,
                ProductId = a.ProductId,
                ProductPackage = a.ProductPackage,
                ProductUId = a.ProductId,
                Quantity = a.Quantity,
                Time = a.Time,
                TransactionType = a.TransactionType,
                UId = a.UId,
                Vars = a.Vars,
                WarehouseId = a.WarehouseId

            }).ToList();
            List<ProductItemMojudiDto> result = new List<ProductItemMojudiDto>();
            // value totals the cost of all inputs, latestMojudiValue totals outputs priced at the
            // average at their time, and mojudi is the running quantity.
            double avgPrice = 0;
            double latestMojudiValue = 0;
            double value = 0;
            double mojudi = 0;
            for (int i = 0; i < orderedList.Count; i++)
            {
                //count averagePrice
                var item = orderedList[i];
                if (item.TransactionType == TransactionTypes.Anbargardani)
                {
                    // result[i - 1] is the previous row because every iteration adds exactly one
                    // row; on the first row the price is 0.
                    item.Price = i == 0 ? 0 : result[i - 1].AvgPrice;
                }
                if (item.TransactionType == TransactionTypes.EntegalAnbar)
                {
                    // A positive transfer quantity marks the row as an input, while a negative one
                    // keeps its sourced IsInput flag and only loses the sign.
                    if (item.Quantity > 0)
                    {
                        item.IsInput = true;
                    }
                    else
                    {
                        item.Quantity = Math.Abs(item.Quantity);
                    }
                }
                item.Quantity = Math.Abs(item.Quantity);
                item.Price = Math.Abs(item.Price);
                if (item.IsInput)
                {
                    if (item.TransactionType == TransactionTypes.Kharid)
                    {
                        // The discount is taken off the cost: quantity 5, price 100 and discount
                        // 10 add 450 to value, and the stored price becomes 90.
                        value += (item.Quantity) * (item.Price - item.Discount);
                        item.Price = Math.Abs(item.Price - item.Discount);
                    }
                    else if(item.TransactionType == TransactionTypes.BargardanForosh)
                    {
                        // A BargardanForosh row is priced at the price of the last input row in
                        // result, or 0 when none exists yet.
                        item.Price = result.LastOrDefault(x=>x.IsInput)?.MojudiItem?.Price ?? 0;
                        value += item.Quantity * item.Price;
                    }
                    else
                    {
                        value += item.Quantity * item.Price;
                    }
                }
                else
                {
                    if (item.TransactionType != TransactionTypes.EntegalAnbar)
                    {
                        // Before an output, the average is refreshed from the remaining value over
                        // the current quantity, and it stays as it was when the quantity is zero
                        // or negative. For example, value 1000 with mojudi 10 gives 100, so an
                        // output of 4 then adds 400 to latestMojudiValue.
                        avgPrice = mojudi <= 0 ? avgPrice : (value - latestMojudiValue) / mojudi;
                    }
                    // EntegalAnbar outputs use the current average without refreshing it.
                    latestMojudiValue += item.Quantity * avgPrice;
                }
                mojudi += item.IsInput ? item.Quantity : -item.Quantity;
                if (item.TransactionType != TransactionTypes.EntegalAnbar && item.IsInput)
                {
                    // After an input, the average is recomputed over the new quantity. Continuing
                    // the example: 6 left plus 4 at 150 gives value 1600 and mojudi 10, so (1600 -
                    // 400) / 10 = 120.
                    avgPrice = mojudi <= 0 ? avgPrice: (value - latestMojudiValue) / mojudi;
                }
                var mojudiRow = new ProductItemMojudiDto() { MojudiItem = item, IsInput = item.IsInput, AvgPrice = avgPrice, Mojudi = mojudi };
                if (i != 0)
                {
                    // The first row leaves PrePeriodQuantity at its default; later rows take the
                    // previous row's running quantity.
                    mojudiRow.PrePeriodQuantity = result[i - 1].Mojudi;
                }
                // This always equals i + 1.
                mojudiRow.Row = result.Count + 1;
                mojudiRow.Quantity = item.Quantity;
                result.Add(mojudiRow);

            }
            return result;
        }
    }
}
