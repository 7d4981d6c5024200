using Velviria.Libs.Data.Shared.Repositories.Production.Contracts;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;

namespace Velviria.Libs.Data.Shared.Services.Production;

public class SharedProductionService : ISharedProductionService
{
    private readonly ISharedProductionRepository repo;

    public SharedProductionService(ISharedProductionRepository repo)
    {
        this.repo = repo;
    }

    public int GetLatestProductionUId() => repo.GetLatestProductionUId();

    /// <summary>
    /// The flag (callers name it showMessage) tells real runs from temporary ones: true numbers
    /// the runs as new rows with consecutive UIds from the next free one (50, 51, 52...); false
    /// keeps the UIds the caller gave, as the cashier's temporary runs do. Runs without a fiscal
    /// year are put in the current one.
    /// </summary>
    public async Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> productions, bool showMessage = true)
    {
        if (showMessage)
        {
            var uid = GetLatestProductionUId();
            productions.ForEach(a =>
            {
                a.Id = 0;
                a.UId = uid++;
            });
        }
        productions.Where(a => a.SaleMaliId == 0).ToList().ForEach(a => a.SaleMaliId = ConstValues.SaleMali.Id);
        return await repo.InsertProductions(productions);
    }

    public void InsertProductionsSync(List<PrProduction> productions) => repo.InsertProductionsSync(productions);

    public async Task RemoveProductions(IEnumerable<int> productionIds) => await repo.RemoveProductions(productionIds);

    public IQueryable<PrProduction> GetProductionMojudis(MojudiFindRequest request) => repo.GetProductionsQueryable(request);

    public IQueryable<PrProductionArticles> GetProductionArticleMojudis(MojudiFindRequest request) => repo.GetProductionArticlessQueryable(request);

    public async Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request) => await repo.GetProductionsForMojudi(request);

    public async Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request) => await repo.GetComponentsForMojudi(request);
}
