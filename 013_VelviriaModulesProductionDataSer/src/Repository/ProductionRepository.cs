using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Repositories.Production;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Modules.Production.Data.Repository.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Velviria.Modules.Production.Data.Repository
{
    // The stock queries, UId numbering and bulk inserts are the shared production repository's.
    public class ProductionRepository : SharedProductionRepository, IProductionRepository
    {
        private readonly DatabaseContext context;

        public ProductionRepository(DatabaseContext context) : base(context)
        {
            this.context = context;
        }

        public IDbContextTransaction BeginTransaction()
        {
            return context.Database.BeginTransaction();
        }

        public async Task<IEnumerable<ProductDto>> GetMultiDimProducts()
        {
            return await context.TrProducts
                .Where(a => a.ProductComponents.Any())
                .Include(a => a.Cat)
                .Include(a => a.BaseUnit)
                .Include(a => a.ProductComponents).ThenInclude(a => a.Component).ThenInclude(a => a.BaseUnit)
                .Include(a => a.ProductComponents).ThenInclude(a => a.Warehouse)
                .AsSplitQuery()
                .Select(a => new ProductDto { Product = a })
                .ToListAsync();
        }

        IQueryable<PrProduction> Filter(SellFactorFindRequest request)
        {
            return context.PrProductions.Where(a => a.SaleMaliId == ConstValues.SaleMali.Id &&
                (request.IsTemp == null || a.IsTemp == request.IsTemp) &&
                (request.FromDate == null || a.Date.Date >= request.FromDate.Value.Date) &&
                (request.UntilDate == null || a.Date.Date <= request.UntilDate.Value.Date) &&
                (request.FromUId == null || a.UId >= request.FromUId) &&
                (request.UntilUId == null || a.UId <= request.UntilUId) &&
                (request.ProductId == null || a.ProductId == request.ProductId) &&
                (request.WarehouseId == null || a.WarehouseId == request.WarehouseId) &&
                (request.UserId == null || a.UserId == request.UserId) &&
                (request.ProductionReason == null || a.ProductionReason == request.ProductionReason));
        }

        static IQueryable<PrProduction> WithDetails(IQueryable<PrProduction> query)
        {
            return query
                .Include(a => a.Product).ThenInclude(a => a.BaseUnit)
                .Include(a => a.Warehouse)
                .Include(a => a.User)
                .Include(a => a.ProductionArticles).ThenInclude(a => a.Component)
                .Include(a => a.ProductionCosts).ThenInclude(a => a.Account)
                .Include(a => a.DocReference).ThenInclude(a => a.Doc)
                .AsSplitQuery();
        }

        public async Task<IEnumerable<ProductionDto>> GetProductions(SellFactorFindRequest request)
        {
            var query = Filter(request).OrderByDescending(a => a.UId).AsQueryable();
            if (request.Skip != null)
                query = query.Skip(request.Skip.Value);
            if (request.Take != null)
                query = query.Take(request.Take.Value);
            return await WithDetails(query).Select(a => new ProductionDto { Production = a }).ToListAsync();
        }

        public int GetAllProductionsCount(SellFactorFindRequest request)
        {
            return Filter(request).Count();
        }

        public async Task<IEnumerable<ProductionDto>> GetUncompleteProductions()
        {
            return await WithDetails(context.PrProductions.Where(a => a.IsTemp && a.SaleMaliId == ConstValues.SaleMali.Id).OrderBy(a => a.UId))
                .Select(a => new ProductionDto { Production = a })
                .ToListAsync();
        }

        public IQueryable<PrProduction> GetProductionByProductId(int productId)
        {
            return context.PrProductions.Where(a => a.ProductId == productId);
        }

        public async Task<bool> HasProduction(int productId)
        {
            return await context.PrProductions.AnyAsync(a => a.ProductId == productId);
        }

        public bool IsComponentProduced(int componentId, int productId)
        {
            return context.PrProductionArticles.Any(a => a.ComponentId == componentId && a.Production.ProductId == productId);
        }

        public async Task<PrProduction> Product(PrProduction production)
        {
            // Attach inserts the run, its articles and costs (no key yet) and leaves the product,
            // warehouses, components and accounts they point to as they are.
            context.Attach(production);
            await context.SaveChangesAsync();
            return production;
        }

        public async Task RemoveProduction(PrProduction production)
        {
            context.PrProductions.Remove(production);
            await context.SaveChangesAsync();
        }

        public async Task<List<PrFormulaCosts>> GetCosts(int productId)
        {
            return await context.PrFormulaCosts.Include(a => a.Account).Where(a => a.ProductId == productId).ToListAsync();
        }

        public async Task<List<PrFormulaCosts>> InsertFormulaCosts(List<PrFormulaCosts> costs)
        {
            // The dialog sends the whole cost list of a formula, so the stored lines of that
            // product and formula are replaced.
            var keys = costs.Select(a => (a.ProductId, Name: (a.FormulaName ?? string.Empty).Trim().ToLower())).Distinct().ToList();
            var productIds = keys.Select(a => a.ProductId).Distinct().ToList();
            var old = (await context.PrFormulaCosts.Where(a => productIds.Contains(a.ProductId)).ToListAsync())
                .Where(a => keys.Contains((a.ProductId, (a.FormulaName ?? string.Empty).Trim().ToLower())));
            context.PrFormulaCosts.RemoveRange(old);
            context.AttachRange(costs);
            await context.SaveChangesAsync();
            return costs;
        }
    }
}
