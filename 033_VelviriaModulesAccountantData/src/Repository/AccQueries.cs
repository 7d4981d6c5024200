using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Accountant.Data.Repository;

// Queries the repository and the services share: the chart of accounts as a tree, and the live
// document lines (line and document not deleted) with the usual filters.
internal static class AccQueries
{
    public static int? CurrentSaleMaliId => ConstValues.SaleMali?.Id;

    /// <summary>
    /// All accounts, untracked, with Parent and Children linked in memory and ordered by code.
    /// </summary>
    public static async Task<List<AccAccounts>> LoadTree(DatabaseContext context)
    {
        var all = await context.AccAccounts.AsNoTracking().OrderBy(a => a.Code).ToListAsync();
        var byId = all.ToDictionary(a => a.Id);
        all.ForEach(a => a.Children = new List<AccAccounts>());
        foreach (var account in all)
        {
            if (account.ParentId is int parentId && byId.TryGetValue(parentId, out var parent))
            {
                account.Parent = parent;
                parent.Children.Add(account);
            }
        }
        return all;
    }

    public static HashSet<int> SelfAndDescendants(AccAccounts account)
    {
        var ids = new HashSet<int> { account.Id };
        foreach (var child in account.Children ?? [])
            ids.UnionWith(SelfAndDescendants(child));
        return ids;
    }

    public static int Depth(AccAccounts account) => account.Parent == null ? 0 : Depth(account.Parent) + 1;

    /// <summary>The account itself or its nearest ancestor of the given level; null above it.</summary>
    public static AccAccounts AncestorOf(AccAccounts account, AccountNatures nature)
    {
        for (var a = account; a != null; a = a.Parent)
            if (a.Nature == nature) return a;
        return null;
    }

    public static IQueryable<AccDocArticles> LiveArticles(DatabaseContext context, bool currentSaleMali = true)
    {
        var saleMaliId = CurrentSaleMaliId;
        return context.AccDocArticles.Where(a => !a.IsDeleted && !a.Doc.IsDeleted && (!currentSaleMali || a.Doc.SaleMaliId == saleMaliId));
    }

    public static IQueryable<AccDocArticles> InDates(this IQueryable<AccDocArticles> query, DateTime? from, DateTime? until)
    {
        var fromDate = from?.Date;
        var untilDate = until?.Date;
        return query.Where(a => (fromDate == null || a.Doc.DocDate.Date >= fromDate) && (untilDate == null || a.Doc.DocDate.Date <= untilDate));
    }

    public static IQueryable<AccDocArticles> InDocNumbers(this IQueryable<AccDocArticles> query, int? fromNum, int? untilNum)
        => query.Where(a => (fromNum == null || a.Doc.UId >= fromNum) && (untilNum == null || a.Doc.UId <= untilNum));

    /// <summary>Keeps the lines that carry each given float group or item.</summary>
    public static IQueryable<AccDocArticles> WithFloats(this IQueryable<AccDocArticles> query, params int?[] groupOrItemIds)
    {
        for (int i = 0; i < groupOrItemIds.Length; i += 2)
        {
            var groupId = groupOrItemIds[i];
            var itemId = groupOrItemIds[i + 1];
            if (groupId != null) query = query.Where(a => a.FloatDocArticles.Any(f => f.FloatGroupId == groupId));
            if (itemId != null) query = query.Where(a => a.FloatDocArticles.Any(f => f.FloatItemId == itemId));
        }
        return query;
    }

    public static decimal Bed(this IEnumerable<AccDocArticles> lines) => lines.Where(a => a.Type == ArticleNature.Bed).Sum(a => a.Amount);
    public static decimal Bes(this IEnumerable<AccDocArticles> lines) => lines.Where(a => a.Type == ArticleNature.Bes).Sum(a => a.Amount);
}
