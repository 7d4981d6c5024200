// Stand-in for EFCore.BulkExtensions (not served here): BulkInsert/Update/Delete/InsertOrUpdate done through EF Core's
// change tracker and SaveChanges, touching only the given entities (no graph); entities the context did not track
// before the call are left untracked afterwards, as with the real bulk operations.
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace EFCore.BulkExtensions;

public class BulkConfig
{
    public int BatchSize { get; set; } = 2000;
    // Generated keys are always written back to the given entities by EF Core; kept for callers that set it.
    public bool SetOutputIdentity { get; set; }
}

public static class DbContextBulkExtensions
{
    private enum Operation { Insert, Update, Delete, InsertOrUpdate }

    public static void BulkInsert<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null) where T : class =>
        Run(context, entities, bulkConfig, Operation.Insert, CancellationToken.None, false).GetAwaiter().GetResult();

    public static void BulkUpdate<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null) where T : class =>
        Run(context, entities, bulkConfig, Operation.Update, CancellationToken.None, false).GetAwaiter().GetResult();

    public static void BulkDelete<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null) where T : class =>
        Run(context, entities, bulkConfig, Operation.Delete, CancellationToken.None, false).GetAwaiter().GetResult();

    public static void BulkInsertOrUpdate<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null) where T : class =>
        Run(context, entities, bulkConfig, Operation.InsertOrUpdate, CancellationToken.None, false).GetAwaiter().GetResult();

    public static Task BulkInsertAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, CancellationToken cancellationToken = default) where T : class =>
        Run(context, entities, bulkConfig, Operation.Insert, cancellationToken, true);

    public static Task BulkUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, CancellationToken cancellationToken = default) where T : class =>
        Run(context, entities, bulkConfig, Operation.Update, cancellationToken, true);

    public static Task BulkDeleteAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, CancellationToken cancellationToken = default) where T : class =>
        Run(context, entities, bulkConfig, Operation.Delete, cancellationToken, true);

    public static Task BulkInsertOrUpdateAsync<T>(this DbContext context, IEnumerable<T> entities, BulkConfig bulkConfig = null, CancellationToken cancellationToken = default) where T : class =>
        Run(context, entities, bulkConfig, Operation.InsertOrUpdate, cancellationToken, true);

    private static async Task Run<T>(DbContext context, IEnumerable<T> entities, BulkConfig config, Operation operation,
        CancellationToken cancellationToken, bool async) where T : class
    {
        ArgumentNullException.ThrowIfNull(context);
        ArgumentNullException.ThrowIfNull(entities);
        var list = entities.Where(e => e != null).ToList();
        var batchSize = config?.BatchSize > 0 ? config.BatchSize : 2000;
        var trackedBefore = new HashSet<object>(context.ChangeTracker.Entries().Select(e => e.Entity), ReferenceEqualityComparer.Instance);
        var touched = new List<EntityEntry>();
        foreach (var batch in list.Chunk(batchSize))
        {
            foreach (var entity in batch)
            {
                var entry = operation == Operation.Insert
                    ? context.Entry(entity)
                    : async ? await ExistingEntryAsync(context, entity, operation != Operation.Delete, cancellationToken)
                        : ExistingEntryAsync(context, entity, operation != Operation.Delete, cancellationToken).GetAwaiter().GetResult();
                // As with the real bulk calls, updating or deleting a row that does not exist does nothing.
                if (entry == null && operation != Operation.InsertOrUpdate)
                    continue;
                entry ??= context.Entry(entity);
                entry.State = operation switch
                {
                    Operation.Insert => EntityState.Added,
                    Operation.Delete => EntityState.Deleted,
                    _ => entry.State is EntityState.Detached or EntityState.Added ? EntityState.Added : EntityState.Modified
                };
                touched.Add(entry);
            }
            if (async)
                await context.SaveChangesAsync(cancellationToken);
            else
                context.SaveChanges();
        }
        foreach (var entry in touched)
            if (!trackedBefore.Contains(entry.Entity) && entry.State != EntityState.Detached)
                entry.State = EntityState.Detached;
    }

    // The entry of the row with the entity's key: the entity's own when tracked, else a tracked or stored instance
    // with the same key (given the entity's values when copyValues); null when no such row exists.
    private static async Task<EntityEntry> ExistingEntryAsync<T>(DbContext context, T entity, bool copyValues, CancellationToken cancellationToken) where T : class
    {
        var entry = context.Entry(entity);
        if (entry.State != EntityState.Detached)
            return entry.State == EntityState.Added ? null : entry;
        var key = entry.Metadata.FindPrimaryKey();
        if (key == null)
            return null;
        var values = KeyValues(entry, key);
        if (values.Zip(key.Properties).Any(v => v.First == null || Equals(v.First, DefaultOf(v.Second.ClrType))))
            return null;
        var existing = await context.Set<T>().FindAsync(values, cancellationToken);
        if (existing == null)
            return null;
        var existingEntry = context.Entry(existing);
        if (copyValues)
            existingEntry.CurrentValues.SetValues(entity);
        return existingEntry;
    }

    private static object[] KeyValues(EntityEntry entry, Microsoft.EntityFrameworkCore.Metadata.IKey key) =>
        key.Properties.Select(p => entry.Property(p.Name).CurrentValue).ToArray();

    private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
}
