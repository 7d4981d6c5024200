using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Services.Trade.Contracts;

public interface ISharedTradeServices
{
    IQueryable<TrProductComponents> GetComponents(int productId);
    Task<IEnumerable<ProductDto>> GetProductionProducts();
    Task<Dictionary<int, decimal>> GetProductMojudis(AvgPriceRequest avgPriceRequest);
    Task<IEnumerable<ProductAvgPriceDto>> GetAvgArticles(AvgPriceRequest req);
    Task<Dictionary<int, double>> GetAvgPrices(AvgPriceRequest req);
    Task<IEnumerable<TrProducts>> GetSimpleProducts(ProductTypes? productType = null);
    Task UpdateProductComponents(IEnumerable<TrProductComponents> productComponents, int productId);
    Task<TrProducts> UpdateSimpleProduct(TrProducts product);
    Task<IEnumerable<TrMarketerGroups>> GetMarketerGroups();
    Task<IEnumerable<TrMarketers>> GetMarketers();
    Task<ListResponseBase<TrPriceTypes>> GetPriceTypes();
    Task<ListResponseBase<TrWarehouses>> GetWarehouses();
    IQueryable<TrProducts> GetAllProducts(ProductFindRequest productFindRequest);
    IQueryable<TrCats> GetCats();
    Task RemoveComponents(List<TrProductComponents> comps);
}
