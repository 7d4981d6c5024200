/*
 * Reads float groups, items, persons and document articles through the shared database context.
 * Most queries drop soft-deleted rows and can be narrowed by float type, and they eagerly load the
 * navigation data callers need. Some methods return an unexecuted IQueryable that callers can
 * extend, while others run the query right away. InsertPerson gives a person the next accounting
 * UId and then links that person to a float group.
 */
using Velviria.Libs.Data.Shared.Repositories.Float.Contracts;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velviria.Libs.Data.Shared.Repositories.Float;

public class SharedFloatRepository : ISharedFloatRepository
{
    private readonly DatabaseContext context;
    public SharedFloatRepository(DatabaseContext context)
    {
        this.context = context;
    }

    public IEnumerable<FloatGroups> GetFloatGroupsWithAccounts(FloatTypes floatType)
    {
        // This query has no IsDeleted filter, so soft-deleted groups come back too; AsSplitQuery
        // loads GroupAccounts in a separate SQL query.
        return context.Set<FloatGroups>().Where(a => a.FloatType == floatType).Include(a => a.GroupAccounts).AsSplitQuery().ToList();
    }

    public IQueryable<FloatGroups> GetFloatGroups(FloatTypes floatType)
    {
        // The query is deferred: nothing runs until the caller enumerates it, and any further
        // Where or Select becomes part of the same SQL.
        return context.FloatGroups.Where(a => !a.IsDeleted && a.FloatType == floatType);
    }

    public async Task<IEnumerable<FloatDocArticles>> GetFloatRemains(FloatRequest req)
    {
        // Each optional filter in req is skipped when null, and an empty FloatItemIds also means
        // no item filter; dates compare by day only, so UntilDate 2 March keeps a document dated 2
        // March at 18:00.
        return await context.FloatDocArticles
            .Where(a =>
            !a.IsDeleted
            && !a.DocArticle.Doc.IsDeleted
            && !a.DocArticle.IsDeleted
            && (req.FloatItemIds == null || !req.FloatItemIds.Any() || req.FloatItemIds.Contains(a.FloatItemId))
            && (req.FromDate == null || a.DocArticle.Doc.DocDate.Date >= req.FromDate.GetValueOrDefault().Date)
            && (req.UntilDate == null || a.DocArticle.Doc.DocDate.Date <= req.UntilDate.GetValueOrDefault().Date)
            && (req.FloatGroupId == null || a.FloatGroupId == req.FloatGroupId)
            )
            .Include(a => a.DocArticle)
            .ThenInclude(a => a.Doc)
            .ToListAsync();
    }

    public async Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroupDtos(FloatTypes? floatType = null)
    {
        Expression<Func<FloatItemGroups, FloatItemGroupDto>> select = a => new FloatItemGroupDto
        {
            FloatGroup = a.FloatGroup,
            FloatItem = a.FloatItem
        };

        // A null floatType returns every type; an item-group link is kept only when both its item
        // and its group are not soft-deleted.
        return await context.FloatItemGroups.Where(a =>
        !a.FloatItem.IsDeleted &&
        !a.FloatGroup.IsDeleted &&
        (floatType == null || a.FloatItem.FloatType == floatType))
            .Include(a => a.FloatGroup).ThenInclude(a => a.GroupAccounts)
            .Include(a => a.FloatItem).ThenInclude(a => a.FloatMarketers)
            .Select(select).AsSplitQuery().ToListAsync();
    }

    public FloatPersons GetSystemPerson()
    {
        // Finds the person by the fixed name of its FloatItem, ignores IsDeleted, and returns null
        // when no such person exists.
        return context.FloatPersons.Include(a => a.FloatItem).FirstOrDefault(a => a.FloatItem.Name == "سیستم");

    }
    public IQueryable<FloatItems> GetFloatItems(FloatTypes? floatType)
    {
        return context.FloatItems.Where(a => !a.IsDeleted && (floatType == null || a.FloatType == floatType));
    }

    public async Task<IEnumerable<FloatPersons>> GetPersons()
    {
        // FloatItem is included twice so that both of its branches, groups and marketers, are
        // loaded; split query keeps the joins from multiplying rows.
        return await context.FloatPersons
            .Where(a => !a.IsDeleted)
            .Include(a => a.FloatItem)
            .ThenInclude(a => a.ItemGroups)
            .ThenInclude(a => a.FloatGroup)
            .Include(a => a.FloatItem)
            .ThenInclude(a => a.FloatMarketers)
            .Include(a => a.Provience)
            .Include(a => a.City)
            .Include(x => x.Personels)
            .Include(a => a.Relations).AsSplitQuery().ToListAsync();
    }
    public async Task<FloatPersons> GetPerson(int floatItemId)
    {
        // Soft-deleted persons are not filtered out; the result is null when the id has no person.
        return await context.FloatPersons.Where(a => a.FloatItemId == floatItemId)
            .Include(a => a.Relations)
            .Include(a => a.Provience)
            .Include(a => a.City)
            .AsSplitQuery()
            .FirstOrDefaultAsync();
    }

    public async Task<FloatPersons> InsertPerson(FloatPersons person, int floatGroupId)
    {
        #region Setting up accounting code for person
        // A UId of 0 counts as unassigned: if the highest UId is 41 the person gets 42, and on an
        // empty table FirstOrDefault gives 0, so the first UId is 1.
        if (person.UId == 0)
        {
            int latest = await context.Set<FloatPersons>().OrderByDescending(a => a.UId).Select(a => a.UId).FirstOrDefaultAsync();
            person.UId = latest + 1;
        }
        #endregion
        await context.Set<FloatPersons>().AddAsync(person);
        // This save must come first so that person.FloatItem.Id is generated before the group link
        // uses it; person.FloatItem must be set.
        await context.SaveChangesAsync();
        await context.Set<FloatItemGroups>().AddAsync(new FloatItemGroups() { FloatGroupId = floatGroupId, FloatItemId = person.FloatItem.Id });
        await context.SaveChangesAsync();
        return person;
    }
}
