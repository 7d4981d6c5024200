using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Service.Contracts;

namespace Velviria.Modules.Trade.Data.Service;

public partial class MojudiService : IMojudiService
{
    /// <summary>
    /// Reduces each product's ledger (GetSimpleProductMojudi) to one summary item: the net quantity
    /// on hand, the quantity-weighted input price (the opening quantity counts in the divisor) and
    /// the running average cost after the product's last row, whose names and numbers it keeps.
    /// </summary>
    public async Task<List<GroupMojudiDto>> GetGroupProductRialiMojudi(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems)
    {
        var mojudis = await GetSimpleProductMojudi(request, warehouses, floatItems);
        var result = new List<GroupMojudiDto>();
        foreach (var rows in mojudis.GroupBy(a => a.MojudiItem.ProductId).Select(a => a.ToList()))
        {
            var firstPeriod = rows.Sum(a => a.FirstPeriodQuantity);
            var inputs = rows.Where(a => a.IsInput).ToList();
            var totalInput = inputs.Sum(a => a.Input) + firstPeriod;
            var net = rows.Sum(a => a.Input) - rows.Sum(a => a.Output);
            var last = rows.OrderBy(a => a.MojudiItem.Date).ThenBy(a => a.Time).Last();
            var price = totalInput == 0 ? 0 : inputs.Sum(a => a.Input * a.MojudiItem.Price) / totalInput;

            var item = new ItemMojudtiDto
            {
                ProductId = last.MojudiItem.ProductId,
                ProductUId = last.MojudiItem.ProductUId,
                ProductPackage = last.MojudiItem.ProductPackage,
                WarehouseId = rows.First().MojudiItem.WarehouseId,
                WarehouseName = last.MojudiItem.WarehouseName,
                FloatItemId = rows.First().MojudiItem.FloatItemId,
                FloatName = last.MojudiItem.FloatName,
                UId = last.MojudiItem.UId,
                Date = inputs.LastOrDefault()?.MojudiItem.Date,
                Time = last.MojudiItem.Time,
                TransactionType = last.MojudiItem.TransactionType,
                IsInput = net >= 0,
                Quantity = Math.Abs(net),
                Price = price
            };
            result.Add(new GroupMojudiDto
            {
                ProductId = item.ProductId,
                ProductUId = item.ProductUId,
                Row = result.Count + 1,
                InputQuantity = rows.Sum(a => a.Input),
                OutputQuantity = rows.Sum(a => a.Output),
                Items = new List<ProductItemMojudiDto>
                {
                    new()
                    {
                        MojudiItem = item,
                        IsInput = item.IsInput,
                        FirstPeriodQuantity = firstPeriod,
                        Quantity = item.Quantity,
                        Mojudi = net,
                        Price = price,
                        AvgPrice = last.AvgPrice,
                        Row = 1
                    }
                }
            });
        }

        return result;
    }
}
