using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.Production.Contracts;

public interface ISharedProductionService
{
    int GetLatestProductionUId();
    Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> productions, bool showMessage = true);
    void InsertProductionsSync(List<PrProduction> productions);
    Task RemoveProductions(IEnumerable<int> productionIds);
    IQueryable<PrProduction> GetProductionMojudis(MojudiFindRequest request);
    IQueryable<PrProductionArticles> GetProductionArticleMojudis(MojudiFindRequest request);
    Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request);
    Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request);
}
