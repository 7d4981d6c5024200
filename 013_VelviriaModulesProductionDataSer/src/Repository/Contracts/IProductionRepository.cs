using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Microsoft.EntityFrameworkCore.Storage;

namespace Velviria.Modules.Production.Data.Repository.Contracts
{
    public interface IProductionRepository
    {
        IDbContextTransaction BeginTransaction();
        Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request);
        int GetLatestProductionUId();
        Task<IEnumerable<ProductDto>> GetMultiDimProducts();
        IQueryable<PrProductionArticles> GetProductionArticlessQueryable(MojudiFindRequest request);
        IQueryable<PrProduction> GetProductionsQueryable(MojudiFindRequest request);
        Task<IEnumerable<ProductionDto>> GetProductions(SellFactorFindRequest request);
        IQueryable<PrProduction> GetProductionByProductId(int productId);
        Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request);
        Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> result);
        bool IsComponentProduced(int componentId, int productId);
        Task<PrProduction> Product(PrProduction production);
        Task RemoveProductions(IEnumerable<int> enumerable);
        Task<IEnumerable<ProductionDto>> GetUncompleteProductions();
        Task<bool> HasProduction(int productId);
        int GetAllProductionsCount(SellFactorFindRequest request);
        Task RemoveProduction(PrProduction production);
        void InsertProductionsSync(List<PrProduction> productions);
        Task<List<PrFormulaCosts>> InsertFormulaCosts(List<PrFormulaCosts> costs);
        Task<List<PrFormulaCosts>> GetCosts(int productId);
    }
}
