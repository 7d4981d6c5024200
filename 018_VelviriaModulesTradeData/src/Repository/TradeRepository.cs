using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Velviria.Libs.Data;
using Velviria.Models.Base;
using Velviria.Modules.Trade.Data.Repository.Contracts;

namespace Velviria.Modules.Trade.Data.Repository;

// The trade module's data access over the program's DatabaseContext. Numbers ("latest UId") are the
// next free number of the current fiscal year, counting deleted rows too, as the callers hand them
// out directly.
public partial class TradeRepository : ITradeRepository
{
    private readonly DatabaseContext context;
    private IDbContextTransaction transaction;

    public TradeRepository(DatabaseContext context)
    {
        this.context = context;
    }

    private static int SaleMaliId => ConstValues.SaleMali.Id;

    private static int Next(int? max) => (max ?? 0) + 1;

    public void StartTransaction()
    {
        transaction = context.Database.BeginTransaction();
    }

    public void EndTransaction()
    {
        transaction?.Commit();
        transaction?.Dispose();
        transaction = null;
    }

    public void RollbackTransaction()
    {
        transaction?.Rollback();
        transaction?.Dispose();
        transaction = null;
        context.ChangeTracker.Clear();
    }

    private T Insert<T>(T entity) where T : class
    {
        context.Add(entity);
        context.SaveChanges();
        return entity;
    }

    private async Task<T> InsertAsync<T>(T entity) where T : class
    {
        await context.AddAsync(entity);
        await context.SaveChangesAsync();
        return entity;
    }

    private async Task InsertRangeAsync<T>(IEnumerable<T> entities) where T : class
    {
        await context.AddRangeAsync(entities);
        await context.SaveChangesAsync();
    }

    private T Update<T>(T entity) where T : EntityDef
    {
        Stamp(entity);
        context.Update(entity);
        context.SaveChanges();
        return entity;
    }

    private async Task<T> UpdateAsync<T>(T entity) where T : EntityDef
    {
        Stamp(entity);
        context.Update(entity);
        await context.SaveChangesAsync();
        return entity;
    }

    private async Task UpdateRangeAsync<T>(IEnumerable<T> entities) where T : EntityDef
    {
        var list = entities.ToList();
        list.ForEach(Stamp);
        context.UpdateRange(list);
        await context.SaveChangesAsync();
    }

    private async Task RemoveRangeAsync<T>(IEnumerable<T> entities) where T : class
    {
        context.RemoveRange(entities.ToList());
        await context.SaveChangesAsync();
    }

    private static void Stamp(EntityDef entity)
    {
        entity.UpdatedAt = DateTime.Now;
        entity.UpdatedById = ConstValues.User?.Id;
    }
}
