using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Trade.Data.Models;
using Velviria.Modules.Trade.Data.Models.Dto;

namespace Velviria.Modules.Trade.Data.Service.Contracts;

/// <summary>
/// Stock levels (mojudi) by product, warehouse and group, as quantities and as money values.
/// </summary>
public interface IMojudiService
{
    /// <summary>
    /// Get product mojudi by ware house id (simple product)(Async)
    /// /// if you set with wage param null , you will get mojudi between all two versions
    /// </summary>
    Task<MojudiDto> GetProductMojudi(MojudiFindRequest request);
    /// <summary>
    /// get mojudies of all product (simple product)(Sync)
    /// /// if you set with wage param null , you will get mojudi between all two versions
    /// </summary>
    IEnumerable<MojudiDto> GetProductMojudis(MojudiFindRequest request);
    /// <summary>
    /// get mojudi of a warehouse (simple product)(Sync)
    /// /// if you set with wage param null , you will get mojudi between all two versions
    /// </summary>
    IEnumerable<MojudiDto> GetWarehouseMojudi(MojudiFindRequest request);
    /// <summary>
    /// Detailed stock rows per product for the request.
    /// </summary>
    Task<IEnumerable<ProductMojudiDto>> GetProductMojudiDetail(MojudiFindRequest request);
    /// <summary>
    /// Stock levels for the request with no product or warehouse split applied.
    /// </summary>
    IEnumerable<MojudiDto> GetMojudis(MojudiFindRequest request);
    /// <summary>
    /// Stock for a product that has several dimensions, folded into one result.
    /// </summary>
    MojudiDto GetMultiDimProductMojudi(MojudiFindRequest request);
    /// <summary>
    /// Stock as a money value (riali) for each product.
    /// </summary>
    IEnumerable<ProductMojudiDto> GetRialiProductMojudi(MojudiFindRequest request);

    /// <summary>
    /// Money values of stock as a list of lists, one inner list for each group of rows.
    /// </summary>
    List<List<ProductMojudiDto>> GetRialiProductMojudis(MojudiFindRequest request);
    /// <summary>
    /// Cost of each product for the request.
    /// </summary>
    List<ProductCostDto> GetProductCost(MojudiFindRequest request);

    /// <summary>
    /// The caller supplies warehouses and float items so that they are not loaded again on every
    /// call.
    /// </summary>
    Task<List<ProductItemMojudiDto>> GetSimpleProductMojudi(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems);
    /// <summary>
    /// Quantities summed by group, taking the same preloaded warehouses and float items.
    /// </summary>
    Task<List<GroupMojudiDto>> GetGroupProductMojudi(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems);
    /// <summary>
    /// Money value of stock per product, taking preloaded warehouses and float items.
    /// </summary>
    Task<List<InventoryMoneyDto>> GetProductRialiMojudiDto(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems);
    /// <summary>
    /// Money value of stock summed by group.
    /// </summary>
    Task<List<GroupMojudiDto>> GetGroupProductRialiMojudi(MojudiFindRequest request, List<TrWarehouses> warehouses, List<FloatItems> floatItems);
}
