using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Production.Contracts;

public interface ISharedProductionRepository
{
    int GetLatestProductionUId();
    void InsertProductionsSync(List<PrProduction> productions);
    Task<ILookup<int, decimal>> GetProductionMojudis(AvgPriceRequest request);
    Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> productions);
    Task RemoveProductions(IEnumerable<int> productionIds);
    Task<ILookup<int, decimal>> GetSimpleComponentMojudis(AvgPriceRequest request);
    IQueryable<PrProduction> GetProductionsQueryable(MojudiFindRequest request);
    IQueryable<PrProductionArticles> GetProductionArticlessQueryable(MojudiFindRequest request);
    Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request);
    Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request);
}
