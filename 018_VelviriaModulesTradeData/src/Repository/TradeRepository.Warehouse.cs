using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Modules.Trade.Data.Models.Dto;
using AnbargardaniDto = Velviria.Modules.Trade.Data.Models.Dto.AnbargardaniDto;

namespace Velviria.Modules.Trade.Data.Repository;

public partial class TradeRepository
{
    #region Warehouses

    public int GetLatestWarehouseUId() => Next(context.TrWarehouses.Max(a => (int?)a.UId));

    public TrWarehouses InsertWarehouse(TrWarehouses warehouse) => Insert(warehouse);

    public TrWarehouses UpdateWarehouse(TrWarehouses preWarehouse) => Update(preWarehouse);

    public async Task<IEnumerable<TrWarehouses>> GetWarehouses() =>
        await context.TrWarehouses.Include(a => a.Account).Where(a => !a.IsDeleted).OrderBy(a => a.UId).ToListAsync();

    public async Task<IEnumerable<TrWarehouseAccess>> GetAccessedUsers(int warehouseId) =>
        await context.TrWarehouseAccess.Include(a => a.User).Where(a => !a.IsDeleted && a.WarehouseId == warehouseId).ToListAsync();

    public async Task<IEnumerable<TrProductWarehouseMojudi>> GetProductWarehouseMojudis(int id) =>
        await context.TrProductWarehouseMojudis.Include(a => a.Product).Where(a => !a.IsDeleted && a.WarehouseId == id).ToListAsync();

    #endregion

    #region Warehouse factors

    public int GetLatestWarehouseFactorUId() =>
        Next(context.TrWarehouseFactors.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public async Task<TrWarehouseFactors> InsertWarehouseFactor(TrWarehouseFactors warehouseFactor) => await InsertAsync(warehouseFactor);

    public async Task<IEnumerable<TrWarehouseFactors>> InsertWarehouseFactors(List<TrWarehouseFactors> result)
    {
        await InsertRangeAsync(result);
        return result;
    }

    public TrWarehouseFactors UpdateWarehouseFactor(TrWarehouseFactors editedFactor) => Update(editedFactor);

    public async Task RemoveWarehouseFactors(IEnumerable<int> enumerable)
    {
        var ids = enumerable.ToList();
        var factors = await context.TrWarehouseFactors.Include(a => a.WarehouseFactorArticles).Where(a => ids.Contains(a.Id)).ToListAsync();
        context.TrWarehouseFactorArticles.RemoveRange(factors.SelectMany(a => a.WarehouseFactorArticles));
        context.TrWarehouseFactors.RemoveRange(factors);
        await context.SaveChangesAsync();
    }

    public async Task<IEnumerable<WarehouseFactorDto>> GetWarehouseFactors(SellFactorFindRequest request)
    {
        IQueryable<TrWarehouseFactors> query = WarehouseFactorsQuery(request).OrderByDescending(a => a.Date).ThenByDescending(a => a.UId);
        if (request?.Skip != null) query = query.Skip(request.Skip.Value);
        if (request?.Take != null) query = query.Take(request.Take.Value);
        return (await WithGraph(query).ToListAsync()).Select(a => new WarehouseFactorDto { WarehouseFactor = a }).ToList();
    }

    // A warehouse factor is incomplete while it has no accounting document.
    public async Task<IEnumerable<WarehouseFactorDto>> GetUncompleteWarehouseFactors() =>
        (await WithGraph(context.TrWarehouseFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && !a.HasDoc))
            .ToListAsync())
        .OrderBy(a => a.Date).ThenBy(a => a.Time).Select(a => new WarehouseFactorDto { WarehouseFactor = a }).ToList();

    private IQueryable<TrWarehouseFactors> WarehouseFactorsQuery(SellFactorFindRequest r)
    {
        var q = context.TrWarehouseFactors.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r == null)
            return q;
        if (r.HasDoc != null) q = q.Where(a => a.HasDoc == r.HasDoc);
        if (r.Date != null) q = q.Where(a => a.Date.Date == r.Date.Value.Date);
        if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
        if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
        if (r.PersonId != null) q = q.Where(a => a.CustomerId == r.PersonId);
        if (r.FloatGroupId != null) q = q.Where(a => a.FloatGroupId == r.FloatGroupId);
        if (r.WarehouseId != null) q = q.Where(a => a.WarehouseFactorArticles.Any(x => x.WarehouseId == r.WarehouseId));
        if (r.ProductId != null) q = q.Where(a => a.WarehouseFactorArticles.Any(x => x.ProductId == r.ProductId));
        if (r.FromUId != null) q = q.Where(a => a.UId >= r.FromUId);
        if (r.UntilUId != null) q = q.Where(a => a.UId <= r.UntilUId);
        if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        return q;
    }

    private static IQueryable<TrWarehouseFactors> WithGraph(IQueryable<TrWarehouseFactors> query) => query
        .Include(a => a.Customer).Include(a => a.User).Include(a => a.FloatGroup)
        .Include(a => a.DocReference).ThenInclude(a => a.Doc)
        .Include(a => a.WarehouseFactorArticles).ThenInclude(a => a.Product)
        .Include(a => a.WarehouseFactorArticles).ThenInclude(a => a.Unit)
        .Include(a => a.WarehouseFactorArticles).ThenInclude(a => a.UserUnit)
        .Include(a => a.WarehouseFactorArticles).ThenInclude(a => a.Warehouse)
        .AsSplitQuery();

    #endregion

    #region Warehouse transfers

    public int GetLatestWarehouseTransferUId() =>
        Next(context.TrWarehouseTransfers.Where(a => a.SaleMaliId == SaleMaliId).Max(a => (int?)a.UId));

    public async Task<TrWarehouseTransfers> InsertWarehouseTransfer(TrWarehouseTransfers factor) => await InsertAsync(factor);

    public TrWarehouseTransfers UpdateWarehouseTransfer(TrWarehouseTransfers editedFactor) => Update(editedFactor);

    public void RemoveWarehouseTransfer(TrWarehouseTransfers warehouseTransfer)
    {
        warehouseTransfer.IsDeleted = true;
        Update(warehouseTransfer);
    }

    public async Task<List<WarehouseTransferDto>> GetWarehouseTransfers(SellFactorFindRequest r)
    {
        var q = context.TrWarehouseTransfers.Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId);
        if (r != null)
        {
            if (r.FromDate != null) q = q.Where(a => a.Date.Date >= r.FromDate.Value.Date);
            if (r.UntilDate != null) q = q.Where(a => a.Date.Date <= r.UntilDate.Value.Date);
            if (r.WarehouseId != null) q = q.Where(a => a.SourceWarehouseId == r.WarehouseId || a.DestinationWarehouseId == r.WarehouseId);
            if (r.ProductId != null) q = q.Where(a => a.TransferArticles.Any(x => x.ProductId == r.ProductId));
            if (r.FromUId != null) q = q.Where(a => a.UId >= r.FromUId);
            if (r.UntilUId != null) q = q.Where(a => a.UId <= r.UntilUId);
            if (r.UserId != null) q = q.Where(a => a.UserId == r.UserId);
        }
        IQueryable<TrWarehouseTransfers> paged = q.OrderByDescending(a => a.Date).ThenByDescending(a => a.UId);
        if (r?.Skip != null) paged = paged.Skip(r.Skip.Value);
        if (r?.Take != null) paged = paged.Take(r.Take.Value);
        return (await paged
                .Include(a => a.SourceWarehouse).Include(a => a.DestinationWarehouse).Include(a => a.User)
                .Include(a => a.TransferArticles).ThenInclude(a => a.Product)
                .Include(a => a.TransferArticles).ThenInclude(a => a.Unit)
                .Include(a => a.TransferArticles).ThenInclude(a => a.UserUnit)
                .AsSplitQuery()
                .ToListAsync())
            .Select(a => new WarehouseTransferDto { WarehouseTransfer = a }).ToList();
    }

    #endregion

    #region Opening stock

    public IEnumerable<TrFPMojudi> GetFPMojudi() =>
        context.TrFPMojudis.Include(a => a.Product).ThenInclude(a => a.BaseUnit).Include(a => a.Warehouse)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId).ToList();

    public IEnumerable<TrFPMojudi> GetFPMojudi(int warehouseId) =>
        context.TrFPMojudis.Include(a => a.Product).ThenInclude(a => a.BaseUnit).Include(a => a.Warehouse)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.WarehouseId == warehouseId).ToList();

    public void InsertFPMojudi(TrFPMojudi item) => Insert(item);

    public void UpdateFPMojudi(TrFPMojudi preProduct) => Update(preProduct);

    public async Task InsertFPMojudis(IEnumerable<TrFPMojudi> newItems) => await InsertRangeAsync(newItems);

    public async Task UpdateFPMojudis(IEnumerable<TrFPMojudi> updatedItems) => await UpdateRangeAsync(updatedItems);

    public async Task RemoveFPMojudis(IEnumerable<TrFPMojudi> mojudis) => await RemoveRangeAsync(mojudis);

    public async Task<TrWarehouseFPStatuses> InsertWarehouseFPStatus(TrWarehouseFPStatuses fpStatus) => await InsertAsync(fpStatus);

    public async Task<IEnumerable<TrWarehouseFPStatuses>> GetWarehouseFPStatuses() =>
        await context.TrWarehouseFPStatuses.Include(a => a.Warehouse).Include(a => a.FPBuyFactor)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId).ToListAsync();

    #endregion

    #region Stock counts (anbargardani)

    public async Task<IEnumerable<TrAnbargardani>> GetAnbargardani(int warehouseId, DateTime date) =>
        await context.TrAnbargardani
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId && a.WarehouseId == warehouseId && a.Date.Date == date.Date)
            .ToListAsync();

    // A count replaces the earlier count of the same warehouse and day.
    public async Task InsertAnbargardani(List<TrAnbargardani> result)
    {
        foreach (var day in result.Select(a => new { a.WarehouseId, a.Date.Date }).Distinct())
        {
            context.TrAnbargardani.RemoveRange(await context.TrAnbargardani
                .Where(a => a.SaleMaliId == SaleMaliId && a.WarehouseId == day.WarehouseId && a.Date.Date == day.Date).ToListAsync());
        }
        await InsertRangeAsync(result);
    }

    public void RemoveAnbargardanis(List<int> anbargardaniIds)
    {
        context.TrAnbargardani.RemoveRange(context.TrAnbargardani.Where(a => anbargardaniIds.Contains(a.Id)).ToList());
        context.SaveChanges();
    }

    // One entry per warehouse and day, newest first.
    public async Task<IEnumerable<AnbargardaniDto>> GetAnbargardanis()
    {
        var rows = await context.TrAnbargardani
            .Include(a => a.Warehouse).Include(a => a.User).Include(a => a.Product).ThenInclude(a => a.BaseUnit)
            .Where(a => !a.IsDeleted && a.SaleMaliId == SaleMaliId)
            .ToListAsync();
        return rows.GroupBy(a => new { a.WarehouseId, a.Date.Date })
            .OrderByDescending(g => g.Key.Date)
            .Select((g, i) => new AnbargardaniDto
            {
                Row = i + 1,
                Date = g.Key.Date.ConvertMiladiToShamsi("yyyy/MM/dd"),
                WarehouseId = g.Key.WarehouseId,
                WarehouseName = g.First().Warehouse?.Name,
                User = g.First().User?.Name,
                Items = g.Select((a, j) => new AnbargardaniItems
                {
                    Id = a.Id,
                    Row = j + 1,
                    Product = a.Product?.Name,
                    Quantity = a.AGQuantity,
                    Contradiction = a.Contradiction,
                    Unit = a.Product?.BaseUnit?.Name
                }).ToList()
            }).ToList();
    }

    #endregion

    #region Cashier chairs

    public async Task<IEnumerable<TrCashierChairs>> GetWarehouseChairs(int id) =>
        await context.TrCashierChairs.Include(a => a.Articles).ThenInclude(a => a.Product)
            .Where(a => !a.IsDeleted && a.WarehouseId == id).OrderBy(a => a.Num).ToListAsync();

    public async Task UpdateChair(TrCashierChairs chair) => await UpdateAsync(chair);

    // Freeing a chair clears its reservation and the articles held on it.
    public async Task FreeChair(TrCashierChairs chair)
    {
        chair.IsBusy = false;
        chair.ReserverName = null;
        var articles = await context.TrCashierChairArticles.Where(a => a.ChairId == chair.Id).ToListAsync();
        context.TrCashierChairArticles.RemoveRange(articles);
        chair.Articles?.Clear();
        await UpdateAsync(chair);
    }

    // Moves the articles held on one chair to another.
    public async Task UpdateChairArticleChairs(int source, int dest)
    {
        var articles = await context.TrCashierChairArticles.Where(a => a.ChairId == source).ToListAsync();
        articles.ForEach(a => a.ChairId = dest);
        await context.SaveChangesAsync();
    }

    #endregion
}
