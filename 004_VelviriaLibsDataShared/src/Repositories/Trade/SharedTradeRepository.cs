using Velviria.Libs.Data.Shared.Repositories.Trade.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data.Shared.Repositories.Trade;

/// <summary>
/// Stock movements and product lookups of the current fiscal year (ConstValues.SaleMali). Every
/// mojudi lookup holds the quantities of one movement kind per product, unsigned except for
/// transfers, whose incoming rows are positive and outgoing rows negative.
/// </summary>
public class SharedTradeRepository : ISharedTradeRepository
{
    private readonly DatabaseContext context;

    public SharedTradeRepository(DatabaseContext context)
    {
        this.context = context;
    }

    public IQueryable<TrProductComponents> GetProductComponents(int productId)
        => context.Set<TrProductComponents>().Where(a => a.ProductId == productId && !a.IsDeleted);

    public async Task<IEnumerable<ProductDto>> GetProductionProducts()
    {
        // A production product is one with at least one live component (a formula).
        return await context.Set<TrProducts>()
            .Where(a => !a.IsDeleted && a.ProductComponents.Any(x => !x.IsDeleted))
            .Include(a => a.ProductComponents.Where(x => !x.IsDeleted)).ThenInclude(a => a.Component)
            .Include(a => a.ProductPrices)
            .AsSplitQuery()
            .Select(a => new ProductDto { Product = a })
            .ToListAsync();
    }

    public async Task<ILookup<int, decimal>> GetFPMojudis(AvgPriceRequest request)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var list = await context.Set<TrFPMojudi>()
            .Where(a => !a.IsDeleted && a.SaleMaliId == saleMaliId
                && (request.ProductIds == null || request.ProductIds.Contains(a.ProductId))
                && (request.WarehouseId == null || a.WarehouseId == request.WarehouseId))
            .Select(a => new { a.ProductId, a.Quantity })
            .ToListAsync();
        return list.ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetBuyArticleMojudis(AvgPriceRequest request)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var list = await context.Set<TrBuyFactorArticles>()
            .Where(a => !a.IsDeleted && !a.BuyFactor.IsDeleted && a.BuyFactor.SaleMaliId == saleMaliId
                && (request.ProductIds == null || request.ProductIds.Contains(a.ProductId))
                && (request.EndDate == null || a.BuyFactor.Date.Date <= request.EndDate.Value.Date)
                && (request.WarehouseId == null || a.WarehouseId == request.WarehouseId))
            .Select(a => new { a.ProductId, a.Quantity })
            .ToListAsync();
        return list.ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetSellArticleMojudis(AvgPriceRequest request)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var list = await context.Set<TrSellFactorArticles>()
            .Where(a => !a.IsDeleted && !a.SellFactor.IsDeleted && a.SellFactor.SaleMaliId == saleMaliId
                && (request.ProductIds == null || request.ProductIds.Contains(a.ProductId))
                && (request.EndDate == null || a.SellFactor.Date.Date <= request.EndDate.Value.Date)
                && (request.WarehouseId == null || a.WarehouseId == request.WarehouseId))
            .Select(a => new { a.ProductId, a.Quantity })
            .ToListAsync();
        return list.ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetWarehouseFactorArticleMojudis(AvgPriceRequest request)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var list = await context.Set<TrWarehouseFactorArticles>()
            .Where(a => !a.IsDeleted && !a.WarehouseFactor.IsDeleted && a.WarehouseFactor.SaleMaliId == saleMaliId
                && (request.ProductIds == null || request.ProductIds.Contains(a.ProductId))
                && (request.EndDate == null || a.WarehouseFactor.Date.Date <= request.EndDate.Value.Date)
                && (request.WarehouseId == null || a.WarehouseId == request.WarehouseId))
            .Select(a => new { a.ProductId, a.Quantity })
            .ToListAsync();
        return list.ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetWarehouseTransfersForMojudi(AvgPriceRequest avgPriceRequest)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var warehouseId = avgPriceRequest.WarehouseId;
        var list = await context.Set<TrWarehouseTransferArticles>()
            .Where(a => !a.IsDeleted && !a.WarehouseTransfer.IsDeleted && a.WarehouseTransfer.SaleMaliId == saleMaliId
                && (avgPriceRequest.ProductIds == null || avgPriceRequest.ProductIds.Contains(a.ProductId))
                && (avgPriceRequest.EndDate == null || a.WarehouseTransfer.Date.Date <= avgPriceRequest.EndDate.Value.Date)
                && (warehouseId == null || a.WarehouseTransfer.SourceWarehouseId == warehouseId || a.WarehouseTransfer.DestinationWarehouseId == warehouseId))
            .Select(a => new { a.ProductId, a.Quantity, a.WarehouseTransfer.SourceWarehouseId, a.WarehouseTransfer.DestinationWarehouseId })
            .ToListAsync();
        // Each row enters its destination and leaves its source, so over all warehouses a transfer
        // nets to zero and for one warehouse only its own side counts.
        var moves = new List<(int productId, decimal quantity)>();
        foreach (var item in list)
        {
            if (warehouseId == null || item.DestinationWarehouseId == warehouseId) moves.Add((item.ProductId, item.Quantity));
            if (warehouseId == null || item.SourceWarehouseId == warehouseId) moves.Add((item.ProductId, -item.Quantity));
        }
        return moves.ToLookup(a => a.productId, a => a.quantity);
    }

    public async Task<ILookup<int, decimal>> GetBackOfBuysForMojudis(AvgPriceRequest avgPriceRequest)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var list = await context.Set<TrBackOfBuysArticles>()
            .Where(a => !a.IsDeleted && !a.BackOfBuyFactor.IsDeleted && a.BackOfBuyFactor.SaleMaliId == saleMaliId
                && (avgPriceRequest.ProductIds == null || avgPriceRequest.ProductIds.Contains(a.ProductId))
                && (avgPriceRequest.EndDate == null || a.BackOfBuyFactor.Date.Date <= avgPriceRequest.EndDate.Value.Date)
                && (avgPriceRequest.WarehouseId == null || a.WarehouseId == avgPriceRequest.WarehouseId))
            .Select(a => new { a.ProductId, a.Quantity })
            .ToListAsync();
        return list.ToLookup(a => a.ProductId, a => a.Quantity);
    }

    public async Task<ILookup<int, decimal>> GetBackOfSellsForMojudis(AvgPriceRequest avgPriceRequest)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        // A returned row names its product and warehouse through the sold article it returns.
        var list = await context.Set<TrBackOfSellArticles>()
            .Where(a => !a.IsDeleted && !a.BackOfSell.IsDeleted && a.BackOfSell.SaleMaliId == saleMaliId
                && (avgPriceRequest.ProductIds == null || avgPriceRequest.ProductIds.Contains(a.SellFactorArticle.ProductId))
                && (avgPriceRequest.EndDate == null || a.BackOfSell.Date.Date <= avgPriceRequest.EndDate.Value.Date)
                && (avgPriceRequest.WarehouseId == null || a.SellFactorArticle.WarehouseId == avgPriceRequest.WarehouseId))
            .Select(a => new { a.SellFactorArticle.ProductId, a.Quantity })
            .ToListAsync();
        return list.ToLookup(a => a.ProductId, a => a.Quantity);
    }

    /// <summary>
    /// Every stock movement as a price point: opening balance, buys, productions and sale returns
    /// are major (they bring stock in at their own unit price); sales, components used, warehouse
    /// factors and purchase returns are not (they take stock out at the running average). Transfers
    /// count only when one warehouse is asked for. Opening balances carry no date, so they sort first.
    /// </summary>
    public async Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req)
    {
        var saleMaliId = ConstValues.SaleMali.Id;
        var ids = req.ProductIds;
        var end = req.EndDate?.Date;
        var warehouseId = req.WarehouseId;
        var result = new List<ProductAvgPriceDto>();

        result.AddRange(await context.Set<TrFPMojudi>()
            .Where(a => !a.IsDeleted && a.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId)) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.Id, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, TransactionType = TransactionTypes.FirstPeriod, IsMajor = true })
            .ToListAsync());

        result.AddRange(await context.Set<TrBuyFactorArticles>()
            .Where(a => !a.IsDeleted && !a.BuyFactor.IsDeleted && a.BuyFactor.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId))
                && (end == null || a.BuyFactor.Date.Date <= end) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.BuyFactorId, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.BuyFactor.Date, Time = a.BuyFactor.Time, TransactionType = TransactionTypes.BuyFactor, IsMajor = true, Discount = a.Discount })
            .ToListAsync());

        result.AddRange(await context.Set<PrProduction>()
            .Where(a => !a.IsDeleted && a.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId))
                && (end == null || a.Date.Date <= end) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.Id, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.Date, Time = a.Time, TransactionType = TransactionTypes.Production, IsMajor = true })
            .ToListAsync());

        result.AddRange(await context.Set<TrBackOfSellArticles>()
            .Where(a => !a.IsDeleted && !a.BackOfSell.IsDeleted && a.BackOfSell.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.SellFactorArticle.ProductId))
                && (end == null || a.BackOfSell.Date.Date <= end) && (warehouseId == null || a.SellFactorArticle.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.BackOfSellId, ProductId = a.SellFactorArticle.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.BackOfSell.Date, Time = a.BackOfSell.Time, TransactionType = TransactionTypes.بازگشت_از_فروش, IsMajor = true, Discount = a.Discount })
            .ToListAsync());

        result.AddRange(await context.Set<TrSellFactorArticles>()
            .Where(a => !a.IsDeleted && !a.SellFactor.IsDeleted && a.SellFactor.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId))
                && (end == null || a.SellFactor.Date.Date <= end) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.SellFactorId, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.SellFactor.Date, Time = a.SellFactor.Time, TransactionType = TransactionTypes.SellFactor, Discount = a.Discount })
            .ToListAsync());

        result.AddRange(await context.Set<PrProductionArticles>()
            .Where(a => !a.IsDeleted && !a.Production.IsDeleted && a.Production.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ComponentId))
                && (end == null || a.Production.Date.Date <= end) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.ProductionId, ProductId = a.ComponentId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.Production.Date, Time = a.Production.Time, TransactionType = TransactionTypes.ProductionProductComponent })
            .ToListAsync());

        result.AddRange(await context.Set<TrWarehouseFactorArticles>()
            .Where(a => !a.IsDeleted && !a.WarehouseFactor.IsDeleted && a.WarehouseFactor.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId))
                && (end == null || a.WarehouseFactor.Date.Date <= end) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.WarehouseFactorId, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.WarehouseFactor.Date, Time = a.WarehouseFactor.Time, TransactionType = TransactionTypes.WarehouseFactor })
            .ToListAsync());

        result.AddRange(await context.Set<TrBackOfBuysArticles>()
            .Where(a => !a.IsDeleted && !a.BackOfBuyFactor.IsDeleted && a.BackOfBuyFactor.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId))
                && (end == null || a.BackOfBuyFactor.Date.Date <= end) && (warehouseId == null || a.WarehouseId == warehouseId))
            .Select(a => new ProductAvgPriceDto { TxId = a.BackOfBuyFactorId, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.BackOfBuyFactor.Date, Time = a.BackOfBuyFactor.Time, TransactionType = TransactionTypes.BackOfBuy, Discount = a.Discount })
            .ToListAsync());

        if (warehouseId != null)
        {
            var transfers = await context.Set<TrWarehouseTransferArticles>()
                .Where(a => !a.IsDeleted && !a.WarehouseTransfer.IsDeleted && a.WarehouseTransfer.SaleMaliId == saleMaliId && (ids == null || ids.Contains(a.ProductId))
                    && (end == null || a.WarehouseTransfer.Date.Date <= end)
                    && (a.WarehouseTransfer.SourceWarehouseId == warehouseId || a.WarehouseTransfer.DestinationWarehouseId == warehouseId))
                .Select(a => new { a.WarehouseTransferId, a.ProductId, a.Quantity, a.Price, a.WarehouseTransfer.Date, a.WarehouseTransfer.Time, a.WarehouseTransfer.DestinationWarehouseId })
                .ToListAsync();
            result.AddRange(transfers.Select(a => new ProductAvgPriceDto { TxId = a.WarehouseTransferId, ProductId = a.ProductId, Quantity = a.Quantity, AvgPrice = a.Price, Date = a.Date, Time = a.Time, TransactionType = TransactionTypes.WarehouseTransfer, IsMajor = a.DestinationWarehouseId == warehouseId }));
        }
        return result;
    }

    public async Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType)
    {
        return await context.Set<TrProducts>()
            .Where(a => !a.IsDeleted && (productType == null || a.ProductType == productType))
            .Include(a => a.ProductPrices)
            .Include(a => a.BaseUnit)
            .ToListAsync();
    }

    public async Task UpdateComponents(IEnumerable<TrProductComponents> removed, IEnumerable<TrProductComponents> updated, IEnumerable<TrProductComponents> added)
    {
        // The three sets are read before anything changes, since callers may pass lazy queries
        // over one another.
        var toRemove = removed.ToList();
        var toUpdate = updated.ToList();
        var toAdd = added.ToList();
        context.Set<TrProductComponents>().RemoveRange(toRemove);
        context.Set<TrProductComponents>().UpdateRange(toUpdate);
        await context.Set<TrProductComponents>().AddRangeAsync(toAdd);
        await context.SaveChangesAsync();
    }

    public async Task<TrProducts> UpdateSimpleProduct(TrProducts product)
    {
        // Only the product's own row is written; its prices, components and category are not.
        context.Entry(product).State = EntityState.Modified;
        await context.SaveChangesAsync();
        return product;
    }

    public async Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups()
        => await context.Set<TrMarketerGroups>().Where(a => !a.IsDeleted).ToListAsync();

    public async Task<IEnumerable<TrMarketers>> GetMarketers()
        => await context.Set<TrMarketers>().Where(a => !a.IsDeleted).ToListAsync();

    public async Task<IEnumerable<TrPriceTypes>> GetPriceTypes()
        => await context.Set<TrPriceTypes>().Where(a => !a.IsDeleted).ToListAsync();

    public async Task<IEnumerable<TrWarehouses>> GetWarehouses()
        => await context.Set<TrWarehouses>().Where(a => !a.IsDeleted).ToListAsync();

    public IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest)
    {
        return context.Set<TrProducts>().Where(a => !a.IsDeleted
            && (productFindRequest.ProductId == null || a.Id == productFindRequest.ProductId)
            && (productFindRequest.CatId == null || a.CatId == productFindRequest.CatId)
            && (productFindRequest.ProductIds == null || productFindRequest.ProductIds.Contains(a.Id)));
    }

    public IQueryable<TrCats> GetCats() => context.Set<TrCats>().Where(a => !a.IsDeleted);

    public async Task RemoveProductComponents(List<TrProductComponents> comps)
    {
        context.Set<TrProductComponents>().RemoveRange(comps);
        await context.SaveChangesAsync();
    }
}
