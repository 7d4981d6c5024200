/*
 * Reads and writes production records and their component article rows through the EF Core
 * context, with every read limited to the fiscal period whose id is ConstValues.SaleMali.Id. The
 * insert and remove methods save at once, so each call commits its own changes. Reads come in
 * three shapes: quantity lookups grouped by product or component id, unexecuted IQueryable filters
 * that callers can extend, and materialized SimpleProductMojudiDto lists. In those lists
 * productions count as inputs and component usage counts as outputs. Each optional request field
 * that is null switches off its condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Libs.Data.Shared.Repositories.Production.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data.Shared.Repositories.Production;

public class SharedProductionRepository : ISharedProductionRepository
{
    /// <summary>
    /// All methods share this one context, so a save in any method also commits any other changes
    /// already tracked by it.
    /// </summary>
    private readonly DatabaseContext context;

    public SharedProductionRepository(DatabaseContext context)
    {
        this.context = context;
    }
    
    /// <summary>
    /// The next UId is one past the highest UId within the current SaleMali, so numbering restarts
    /// for each period. For example, if the highest is 41 this returns 42, and if the period has no
    /// productions it returns 1.
    /// </summary>
    public int GetLatestProductionUId()
    {
        var lastProduction = context.PrProductions
            .Where(a=>a.SaleMaliId == ConstValues.SaleMali.Id)
            .OrderByDescending(a => a.UId)
            .FirstOrDefault();

        return lastProduction == null ? 1 : lastProduction.UId + 1;
    }

    /// <summary>
    /// Blocking counterpart of InsertProductions that does not hand the list back.
    /// </summary>
    public void InsertProductionsSync(List<PrProduction> productions)
    {
        context.Set<PrProduction>().AddRange(productions);
        context.SaveChanges();
    }
    
    /// <summary>
    /// Each non-deleted production adds one quantity under its product id, so a product produced
    /// three times yields three values for the caller to combine. Ids with no match give an empty
    /// sequence. EndDate is cut to its date, so records on the end day itself are included.
    /// </summary>
    public async Task<ILookup<int, decimal>> GetProductionMojudis(AvgPriceRequest request)
    {
        var list = await context.PrProductions
            .Where(a => 
                !a.IsDeleted && 
                a.SaleMaliId == ConstValues.SaleMali.Id && 
                (request.ProductIds == null || request.ProductIds.Contains(a.ProductId)) && 
                (request.EndDate == null || a.Date.Date <= request.EndDate.Value.Date)  && 
                (request.WarehouseId == null || a.WarehouseId == request.WarehouseId))
            .Select(a => new {a.ProductId, a.Quantity})
            .ToListAsync();
        
        return list.ToLookup(a => a.ProductId,a => a.Quantity);
    }

    /// <summary>
    /// The same list is returned after saving, so key values that EF Core writes back to the
    /// entities on save are visible to the caller.
    /// </summary>
    public async Task<IEnumerable<PrProduction>> InsertProductions(List<PrProduction> productions)
    {
        await context.PrProductions.AddRangeAsync(productions);
        await context.SaveChangesAsync();
        return productions;
    }

    /// <summary>
    /// Rows are loaded and then removed, a physical delete rather than setting IsDeleted. An empty
    /// id list removes nothing.
    /// </summary>
    public async Task RemoveProductions(IEnumerable<int> productionIds)
    {
        var productions = await context.PrProductions.Where(a => productionIds.Contains(a.Id)).ToListAsync();

        context.PrProductions.RemoveRange(productions);
        await context.SaveChangesAsync();
    }
    
    /// <summary>
    /// Works like GetProductionMojudis but over article rows keyed by ComponentId. The period and
    /// the end date come from the parent production, while the warehouse is the article's own.
    /// </summary>
    public async Task<ILookup<int, decimal>> GetSimpleComponentMojudis(AvgPriceRequest request)
    {
        var list = await (context.PrProductionArticles
            .Where(a => 
                 !a.IsDeleted && 
                 a.Production.SaleMaliId == ConstValues.SaleMali.Id && 
                 (request.ProductIds == null || request.ProductIds.Contains(a.ComponentId)) && 
                 (request.EndDate == null || a.Production.Date.Date <= request.EndDate.Value.Date)  && 
                 (request.WarehouseId == null || a.WarehouseId == request.WarehouseId)  )
            .Select(a => new {a.ComponentId, a.Quantity})).ToListAsync();
        
        return list.ToLookup(a => a.ComponentId,a => a.Quantity);
    }

    /// <summary>
    /// The query is not run here; the filter is translated when the caller enumerates it. ProductId
    /// and ProductIds both apply when both are set, so only ids in both pass, and CatId matches
    /// only the product's direct category.
    /// </summary>
    public IQueryable<PrProduction> GetProductionsQueryable(MojudiFindRequest request)
    {
        return context.PrProductions.Where(a => (request.ProductId == null || a.ProductId == request.ProductId) &&
                                                a.SaleMaliId == ConstValues.SaleMali.Id &&
                                                (request.ProductIds == null ||
                                                 request.ProductIds.Contains(a.ProductId)) &&
                                                (request.CatId == null || a.Product.CatId == request.CatId) && 
                                                (request.FromDate == null || a.Date.Date>= request.FromDate.Value.Date) &&
                                                (request.UntilDate == null || a.Date.Date<= request.UntilDate.Value.Date) &&
                                                (request.WarehouseId == null || a.WarehouseId == request.WarehouseId) &&
                                                !a.IsDeleted && 
                                                !a.IsDeleted);
    }
    
    /// <summary>
    /// Including Production loads each article's parent production when the results are enumerated.
    /// A row passes only if neither the article nor its production is marked deleted.
    /// </summary>
    public IQueryable<PrProductionArticles> GetProductionArticlessQueryable(MojudiFindRequest request)
    {
        return context.PrProductionArticles
            .Include(a => a.Production)
            .Where(a => (request.ProductId == null || a.ComponentId == request.ProductId) && 
                        a.Production.SaleMaliId == ConstValues.SaleMali.Id &&
                        (request.ProductIds == null || request.ProductIds.Contains(a.ComponentId)) && 
                        (request.WarehouseId == null || a.WarehouseId == request.WarehouseId) && 
                        (request.CatId == null || a.Component.CatId == request.CatId) && 
                        (request.FromDate == null || a.Production.Date.Date>= request.FromDate.Value.Date) &&
                        (request.UntilDate == null || a.Production.Date.Date<= request.UntilDate.Value.Date) &&
                        !a.IsDeleted && 
                        !a.Production.IsDeleted);
    }

    /// <summary>
    /// CatId and CatIds match the component's own category or its parent, one level up only; the
    /// null check lets the parent id be cast to int. UntilDate and FromDate are compared as given,
    /// so a FromDate with a time of day leaves out records dated that same day. Rows are marked as
    /// outputs, with quantity and price converted to double.
    /// </summary>
    public async Task<List<SimpleProductMojudiDto>> GetComponentsForMojudi(MojudiFindRequest request)
    {
        return await context.PrProductionArticles
            .Include(a => a.Production)
            .Include(a => a.Component)
            .Where(a => !a.IsDeleted &&
                        a.Production.SaleMaliId == ConstValues.SaleMali.Id &&
                        (request.ProductId == null || a.ComponentId == request.ProductId) &&
                        (request.ProductIds == null || request.ProductIds.Contains(a.ComponentId)) && 
                        (request.WarehouseId == null || a.WarehouseId == request.WarehouseId) && 
                        (request.UntilDate == null || a.Production.Date.Date <= request.UntilDate) && 
                        (request.FromDate == null || a.Production.Date.Date >= request.FromDate) && 
                        (request.CatId == null || a.Component.CatId == request.CatId || a.Component.Cat.ParentCatId == request.CatId) &&
                        (request.CatIds == null || request.CatIds.Contains(a.Component.CatId) || (a.Component.Cat.ParentCatId != null && request.CatIds.Contains((int)a.Component.Cat.ParentCatId))) )
            .Select(a => new SimpleProductMojudiDto
            {
                Date = a.Production.Date,
                Quantity = Convert.ToDouble(a.Quantity),
                Time = a.Production.Time,
                UId = a.Production.UId,
                WarehouseId = a.WarehouseId,
                TransactionType = TransactionTypes.ProductionProductComponent,
                ProductId = a.ComponentId,
                IsInput = false,
                Price = Convert.ToDouble(a.Price),
                ProductPackage = a.Component.InBoxCount,
                ProductUId = a.Component.UId
            })
            .ToListAsync();    
    }
    
    /// <summary>
    /// Same filtering and shape as GetComponentsForMojudi, applied to the produced product itself,
    /// with each row marked as an input of type Production.
    /// </summary>
    public async Task<List<SimpleProductMojudiDto>> GetProductionsForMojudi(MojudiFindRequest request)
    {
        return await context.PrProductions
            .Include(a => a.Product)
            .Where(a => !a.IsDeleted &&
                        a.SaleMaliId == ConstValues.SaleMali.Id &&
                        (request.ProductId == null || a.ProductId == request.ProductId) &&
                        (request.ProductIds == null || request.ProductIds.Contains(a.ProductId)) && 
                        (request.WarehouseId == null || a.WarehouseId == request.WarehouseId) && 
                        (request.UntilDate == null || a.Date.Date <= request.UntilDate) && 
                        (request.FromDate == null || a.Date.Date >= request.FromDate) && 
                        (request.CatId == null || a.Product.CatId == request.CatId || a.Product.Cat.ParentCatId == request.CatId) &&
                        (request.CatIds == null || request.CatIds.Contains(a.Product.CatId) || (a.Product.Cat.ParentCatId != null && request.CatIds.Contains((int)a.Product.Cat.ParentCatId))))
            .Select(a => new SimpleProductMojudiDto
            {
                Date = a.Date,
                Quantity = Convert.ToDouble(a.Quantity),
                Time = a.Time,
                UId = a.UId,
                WarehouseId = a.WarehouseId,
                TransactionType = TransactionTypes.Production,
                ProductId = a.ProductId,
                IsInput = true,
                Price = Convert.ToDouble(a.Price),
                ProductPackage = a.Product.InBoxCount,
                ProductUId = a.Product.UId
            })
            .ToListAsync();    
    }
}
