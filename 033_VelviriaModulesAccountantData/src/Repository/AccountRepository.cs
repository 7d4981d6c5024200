using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;

namespace Velviria.Modules.Accountant.Data.Repository;

/// <summary>
/// The accounting module's data access over DatabaseContext. What it hands out is untracked, and
/// what it is given is copied into fresh or freshly loaded entities before saving, so the screens'
/// objects never clash with what the shared context already tracks. The raw account list and the
/// float group accounts come from the shared account repository.
/// </summary>
public partial class AccountRepository : IAccountRepository
{
    private readonly DatabaseContext context;
    private readonly ISharedAccountRepository sharedRepository;
    private IDbContextTransaction transaction;

    public AccountRepository(DatabaseContext context, ISharedAccountRepository sharedRepository)
    {
        this.context = context;
        this.sharedRepository = sharedRepository;
    }

    #region Saving
    private HashSet<object> Tracked() => context.ChangeTracker.Entries().Select(e => e.Entity).ToHashSet(ReferenceEqualityComparer.Instance);

    /// <summary>Entities that the save itself brought into the tracker are let go after it.</summary>
    private void DetachNew(HashSet<object> before)
    {
        foreach (var entry in context.ChangeTracker.Entries().Where(e => !before.Contains(e.Entity)).ToList())
            entry.State = EntityState.Detached;
    }

    private void Save(Action change)
    {
        var before = Tracked();
        change();
        context.SaveChanges();
        DetachNew(before);
    }

    private async Task SaveAsync(Func<Task> change)
    {
        var before = Tracked();
        await change();
        await context.SaveChangesAsync();
        DetachNew(before);
    }
    #endregion

    #region Transaction
    public async Task BeginTransaction() => transaction = await context.Database.BeginTransactionAsync();

    public async Task CommitTransaction()
    {
        if (transaction == null) return;
        await transaction.CommitAsync();
        await transaction.DisposeAsync();
        transaction = null;
    }

    public async Task RollbackTransaction()
    {
        if (transaction == null) return;
        await transaction.RollbackAsync();
        await transaction.DisposeAsync();
        transaction = null;
    }
    #endregion

    #region Codings
    /// <summary>The whole chart with Parent and Children linked; with a level, only that level's accounts (each with its subtree).</summary>
    public async Task<IEnumerable<AccAccounts>> GetAllAccounts(AccountNatures? nature)
    {
        var tree = await AccQueries.LoadTree(context);
        return nature == null ? tree : tree.Where(a => a.Nature == nature).ToList();
    }

    public Task<List<AccountDto>> GetRawAccountsWithParent(bool withCode = true) => sharedRepository.GetRawAccountsWithParent(withCode);

    public bool IsCodingExists(string code) => context.AccAccounts.Any(a => a.Code == code);

    public int InsertAccount(AccAccounts account)
    {
        var entity = new AccAccounts
        {
            Code = account.Code,
            Desc = account.Desc,
            Type = account.Type,
            Nature = account.Nature,
            Status = account.Status,
            ParentId = account.Parent?.Id ?? account.ParentId,
        };
        Save(() => context.AccAccounts.Add(entity));
        return entity.Id;
    }

    public Task UpdateAccount(AccAccounts account) => SaveAsync(async () =>
    {
        var entity = await context.AccAccounts.FindAsync(account.Id);
        entity.Code = account.Code;
        entity.Desc = account.Desc;
        entity.Status = account.Status;
        entity.Type = account.Type;
        entity.UpdatedAt = DateTime.Now;
    });

    public Task<bool> HasAccDocArticles(AccAccounts account) => context.AccDocArticles.AnyAsync(a => a.AccountId == account.Id);

    /// <summary>Moves every line of the parent (deleted documents' too) to its first child.</summary>
    public Task UpdateDocArticlesAccountToChild(AccAccounts parent, AccAccounts child) => SaveAsync(async () =>
    {
        var lines = await context.AccDocArticles.IgnoreQueryFilters().Where(a => a.AccountId == parent.Id).ToListAsync();
        lines.ForEach(a => a.AccountId = child.Id);
    });

    public Task<bool> IsDocExistsForCoding(int accountId) => context.AccDocArticles.IgnoreQueryFilters().AnyAsync(a => a.AccountId == accountId);

    public Task<bool> IsSelectedExistsForCoding(int accountId) => context.AccSelectedAccounts.AnyAsync(a => a.AccountId == accountId);

    /// <summary>Removes the account and its links to float groups.</summary>
    public Task RemoveCoding(AccAccounts account) => SaveAsync(async () =>
    {
        context.FloatGroupAccounts.RemoveRange(await context.FloatGroupAccounts.IgnoreQueryFilters().Where(a => a.AccountId == account.Id).ToListAsync());
        context.AccAccounts.Remove(await context.AccAccounts.FindAsync(account.Id));
    });
    #endregion
}
