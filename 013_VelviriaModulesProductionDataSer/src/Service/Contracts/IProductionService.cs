using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;

namespace Velviria.Modules.Production.Data.Service.Contracts
{
    public interface IProductionService
    {
        Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request);
        int GetLatestProductionUId();
        Task<IEnumerable<ProductDto>> GetMultiDimProducts();
        IQueryable<PrProductionArticles> GetProductionArticleMojudis(MojudiFindRequest request);
        IQueryable<PrProduction> GetProductionMojudis(MojudiFindRequest request);
        Task<IEnumerable<ProductionDto>> GetProductions(SellFactorFindRequest request);
        IQueryable<PrProduction> GetProductionsByProductId(int productId);
        Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request);
        Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> result, bool withUId = true);
        bool IsComponentProduced(int componentId, int productId);
        Task<PrProduction> Product(PrProduction production);
        Task<Response<PrProduction>> ProductWithDoc(PrProduction production);
        Task RemoveProductions(IEnumerable<int> enumerable);
        Task<IEnumerable<ProductionDto>> GetUncompleteProductions();
        Task<bool> HasProduction(int productId);
        Task RemoveProductComponents(TrProducts product);
        int GetAllProductionsCount(SellFactorFindRequest filterRequest);
        Task RemoveProduction(PrProduction production);
        void InsertProductionsSync(List<PrProduction> productions);
        Task<List<PrFormulaCosts>> InsertFormulaCosts(List<PrFormulaCosts> costs);
        Task<List<PrFormulaCosts>> GetCosts(int productId);
    }
}
