/*
 * Builds per-product stock ledgers and their money rows. GetGroupProductMojudi gathers stock
 * movements from the trade repository and the production service, filtered by the request's
 * transaction type, float item and warehouse. It then splits them at FromDate into an opening
 * balance and in-period rows, and computes a running balance for each product.
 * GetProductRialiMojudiDto takes the list from GetSimpleProductMojudi and turns it into money
 * rows. Outputs are priced either at the previous row's average price or at their own price,
 * depending on IsFactorIndex.
 */
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Entities;
using Velviria.Models.Dtos;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Models.Dto;
using Mapster;

namespace Velviria.Modules.Trade.Data.Service;

public partial class MojudiService : IMojudiService
{
    public async Task<List<GroupMojudiDto>> GetGroupProductMojudi(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems)
    {
        List<GroupMojudiDto> groupResult = new();

        var allItems = new List<SimpleProductMojudiDto>();

        // These rows are kept in their own variable as well as in allItems, because they are read
        // again later to fill FirstPeriodQuantity for each product.
        var fpMojudis = await tradeRepository.GetFpMojudiForMojudi(request);
        allItems.AddRange(fpMojudis);

        // A null TransactionType loads every source, while a set one loads only the source tied to
        // that value.
        if (request.TransactionType == null || request.TransactionType == TransactionTypes.BuyFactor)
            allItems.AddRange(await tradeRepository.GetBuyFactorsForMojudi(request));

        // Production facts and components are never loaded when a float item filter is set,
        // whatever the transaction type.
        if (request.FloatItemId == null)
        {
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.ProductionFact)
                allItems.AddRange(await productionService.GetProductionsForMojudi(request));
        }

        if (request.TransactionType == null || request.TransactionType == TransactionTypes.SellFactor)
            allItems.AddRange(await tradeRepository.GetSellFactorsForMojudi(request));


        if (request.FloatItemId == null)
        {
            if (request.TransactionType == null || request.TransactionType == TransactionTypes.ProductionCom)
                allItems.AddRange(await productionService.GetComponentsForMojudi(request));
        }


        if (request.TransactionType == null || request.TransactionType == TransactionTypes.WarehouseFactor)
            allItems.AddRange(await tradeRepository.GetWarehouseFactorsForMojudi(request));


        // Transfers are loaded only when no float item is given and a warehouse is given.
        if (request.FloatItemId == null)
        {
            if (request.WarehouseId != null)
            {
                if (request.TransactionType == null || request.TransactionType == TransactionTypes.WarehouseTransfer)
                    allItems.AddRange(await tradeRepository.GetWarehouseTransfersForMojudi(request));
            }
        }

        if (request.TransactionType == null || request.TransactionType == TransactionTypes.BackOfBuy)
            allItems.AddRange(await tradeRepository.GetBackOfSellsForMojudi(request));


        if (request.TransactionType == null || request.TransactionType == TransactionTypes.BackOfSell)
            allItems.AddRange(await tradeRepository.GetBackOfBuysForMojudi(request));


        // This source has no transaction type of its own, so it is loaded only when no type filter
        // is set.
        if (request.TransactionType == null)
            allItems.AddRange(await tradeRepository.GetAnbargardaniForMojudi(request));

        Dictionary<int, double> firstMojudis = new();
        // A null FromDate becomes DateTime's default, so no item falls before it and every
        // product's opening balance is zero.
        foreach (var groupedByProductId in allItems.Where(a => a.Date < request.FromDate.GetValueOrDefault()).ToList().GroupBy(a => a.ProductId).Select(a => a.ToList()))
        {
            // Opening balance is inputs minus outputs before FromDate; for example, inputs 8 and 4
            // with output 5 give 7.
            var remain = groupedByProductId.Where(a => a.IsInput).Sum(a => a.Quantity) - groupedByProductId.Where(a => !a.IsInput).Sum(a => a.Quantity);
            firstMojudis.Add(groupedByProductId.FirstOrDefault().ProductId, remain);
        }

        // A product whose movements all fall before FromDate gets no group in the result.
        foreach (var itemGrouped in allItems.Where(a => a.Date >= request.FromDate.GetValueOrDefault()).GroupBy(a => a.ProductId).Select(a => a.Select(b => b.Adapt<ItemMojudtiDto>()).ToList()))
        {
            List<ProductItemMojudiDto> list = new();
            double firstMojudi = 0;
            // First-period quantity sums every first-period row of the product, with no date
            // filter applied.
            if (fpMojudis.Any(a => a.ProductId == itemGrouped.FirstOrDefault()?.ProductId))
                firstMojudi = fpMojudis.Where(a => a.ProductId == itemGrouped.FirstOrDefault()?.ProductId).Sum(a => a.Quantity);
            double prePeriodQuantity = firstMojudis.ContainsKey(itemGrouped.FirstOrDefault()?.ProductId ?? default) ? firstMojudis[itemGrouped.FirstOrDefault()?.ProductId ?? default] : 0;

            var sortedItems = itemGrouped.OrderBy(a => a.Date).ThenBy(a => a.Time).ToList();
            for (int i = 0; i < sortedItems.Count; i++)
            {
                var item = sortedItems[i];

                ProductItemMojudiDto result = new ProductItemMojudiDto
                {
                    MojudiItem = item,
                    FirstPeriodQuantity = firstMojudi,
                    IsInput = item.IsInput,
                };


                // On a transfer row the sign of Quantity gives the direction. A positive value
                // marks the row as input, and a negative value keeps the mapped IsInput but is
                // made positive so the balance arithmetic below works on magnitudes.
                if (item.TransactionType == TransactionTypes.WarehouseTransfer)
                {
                    if (item.Quantity > 0)
                        result.IsInput = true;
                    else
                    {
                        item.Quantity = Math.Abs(item.Quantity);
                    }
                }

                // The first row starts from the opening balance and each later row chains from the
                // previous row's balance; for example, opening 10, input 5, output 3 gives 15 then
                // 12.
                if (i == 0)
                {
                    result.PrePeriodQuantity = prePeriodQuantity;

                    result.Mojudi = (result.IsInput ? item.Quantity : -item.Quantity);
                    result.Mojudi += result.PrePeriodQuantity;
                }
                else
                {
                    result.PrePeriodQuantity = list[i - 1].Mojudi;
                    result.Mojudi = (result.IsInput ? result.PrePeriodQuantity + item.Quantity : result.PrePeriodQuantity - item.Quantity);
                }

                result.Row = list.Count + 1;
                list.Add(result);
            }

            // Rounding to three decimals happens only after the whole chain is built, so rounding
            // errors do not add up along it.
            list.ForEach(a => a.Mojudi = Math.Round(a.Mojudi, 3));

            // Row numbers were set in date and time order before Items is re-sorted by
            // TransactionType, so Row keeps the chronological position.
            groupResult.Add(new GroupMojudiDto
            {
                ProductId = itemGrouped.FirstOrDefault()?.ProductId ?? 0,
                Items = list.OrderBy(a => a.TransactionType).ToList(),
                Row = groupResult.Count + 1,
                ProductUId = itemGrouped.FirstOrDefault()?.ProductUId ?? 0,
            });
        }

        return groupResult;
    }

    public async Task<List<InventoryMoneyDto>> GetProductRialiMojudiDto(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems)
    {
        var mojudi = await GetSimpleProductMojudi(request, warehouses, floatItems);
        List<InventoryMoneyDto> result = new();

        for (int i = 0; i < mojudi.Count; i++)
        {
            var item = mojudi[i];
            // An output row is priced at the previous row's average price, while inputs and the
            // very first row use zero.
            var prePrice = item.IsInput || i == 0 ? 0 : mojudi[i - 1].AvgPrice;
            // Return rows are recognised by comparing the text TransactionType with a fixed label.
            bool isReturn = item.TransactionType == "برگشت از فروش";

            // OutputPrice uses the previous average price only when IsFactorIndex is explicitly
            // false; null or true uses the row's own price for outputs.
            InventoryMoneyDto row = new InventoryMoneyDto
            {
                FloatName = item.MojudiItem.FloatName,
                Input = item.IsInput ? item.Input : 0,
                InputPrice = item.IsInput ? item.MojudiItem.Price : 0,
                Output = item.IsInput ? 0 : item.Output,
                OutputPrice = request.IsFactorIndex == false ? prePrice : (item.IsInput ? 0 : item.MojudiItem.Price),
                Remain = item.Mojudi,
                WarehouseName = item.MojudiItem.WarehouseName,
                Row = item.Row,
                Date = item.Date,
                ProductId = item.MojudiItem.ProductId,
                WarehouseId = item.MojudiItem.WarehouseId,
                TransactionType = item.TransactionType,
                UId = item.MojudiItem.UId,
                AvgPrice = item.AvgPrice,
                FPQuantity = item.FirstPeriodQuantity,
                InputQuantity = item.IsInput ? item.Quantity : 0,
                OutputQuantity = item.IsInput ? 0 : item.Quantity
            };

            if (isReturn)
            {
                // Here a null IsFactorIndex counts as false, unlike in OutputPrice. The return row
                // then takes the input price of the latest earlier row that has Input above zero,
                // or keeps its own price if no such row exists.
                if (request.IsFactorIndex.GetValueOrDefault() == false)
                    row.InputPrice = result.LastOrDefault(a => a.Input > 0)?.InputPrice ?? row.InputPrice;
            }
            result.Add(row);
        }

        return result;
    }
}
