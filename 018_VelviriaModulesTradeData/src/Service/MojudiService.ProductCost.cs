/*
 * Computes a weighted average cost per product from the rows of the Fp and Buy queries for one
 * request. Each row's AverageCost first holds its line total (price times quantity), then the
 * totals are summed per product and divided by the summed quantity.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Repository.Contracts;
using Velviria.Modules.Trade.Data.Service.Contracts;
using System.Collections.Generic;
using System.Linq;

namespace Velviria.Modules.Trade.Data.Service
{
    public partial class MojudiService:IMojudiService
    {
        public List<ProductCostDto> GetProductCost(MojudiFindRequest request)
        {
            // AverageCost holds the row's line value here, not an average, so the rows can be
            // summed by product later.
            var fpProducts = tradeRepository.GetFpMojudisQueryable(request)
                .Select(a => new ProductCostDto() { ProductId = a.ProductId,AverageCost=a.Price*a.Quantity,Price=a.Price,Quantity=a.Quantity }).ToList();

            var buyProduct = tradeRepository.GetBuyMojudisQueryable(request)
                .Select(a => new ProductCostDto() { ProductId = a.ProductId,Quantity=a.Quantity,Price=a.Price,AverageCost=a.Price*a.Quantity
                }).ToList();
            var sellProduct = tradeRepository.GetSellMojudisQueryable(request)
                .Select(a => new ProductCostDto() { ProductId = a.ProductId,Quantity=a.Quantity,Price=a.Price,AverageCost=a.Price*a.Quantity}).ToList();

            List<ProductCostDto> products = new List<ProductCostDto>();
            products.AddRange(fpProducts);
            products.AddRange(buyProduct);
            // Example: 10 units at 5 and 30 at 7 give Quantity 40 and AverageCost 260 / 40 = 6.5;
            // Price is not set on the result.
            return products.GroupBy(a=>a.ProductId).Select(a=>new ProductCostDto()
            {
                ProductId=a.Key,
                Quantity=a.Sum(x=>x.Quantity),
                AverageCost= a.Sum(x => x.AverageCost)/ a.Sum(x => x.Quantity)
            }).ToList();
        }
    }
}
