using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Trade.Contracts;

public interface ISharedTradeRepository
{
    IQueryable<TrProductComponents> GetProductComponents(int productId);
    Task<IEnumerable<ProductDto>> GetProductionProducts();
    Task<ILookup<int, decimal>> GetFPMojudis(AvgPriceRequest request);
    Task<ILookup<int, decimal>> GetBuyArticleMojudis(AvgPriceRequest request);
    Task<ILookup<int, decimal>> GetSellArticleMojudis(AvgPriceRequest request);
    Task<ILookup<int, decimal>> GetWarehouseFactorArticleMojudis(AvgPriceRequest request);
    Task<ILookup<int, decimal>> GetWarehouseTransfersForMojudi(AvgPriceRequest avgPriceRequest);
    Task<ILookup<int, decimal>> GetBackOfBuysForMojudis(AvgPriceRequest avgPriceRequest);
    Task<ILookup<int, decimal>> GetBackOfSellsForMojudis(AvgPriceRequest avgPriceRequest);
    Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req);
    Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType);
    Task UpdateComponents(IEnumerable<TrProductComponents> removed, IEnumerable<TrProductComponents> updated, IEnumerable<TrProductComponents> added);
    Task<TrProducts> UpdateSimpleProduct(TrProducts product);
    Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups();
    Task<IEnumerable<TrMarketers>> GetMarketers();
    Task<IEnumerable<TrPriceTypes>> GetPriceTypes();
    Task<IEnumerable<TrWarehouses>> GetWarehouses();
    IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest);
    IQueryable<TrCats> GetCats();
    Task RemoveProductComponents(List<TrProductComponents> comps);
}
