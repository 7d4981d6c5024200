using Microsoft.EntityFrameworkCore;
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Models;
using Velviria.Modules.Accountant.Data.Models.Dto;

namespace Velviria.Modules.Accountant.Data.Repository;

public partial class AccountRepository
{
    public Task<IEnumerable<FloatGroupAccounts>> GetFloatGroupAccounts() => sharedRepository.GetFloatGroupAccounts();

    public IEnumerable<FloatGroups> GetFloatGroups(FloatTypes floatType) =>
        context.FloatGroups.AsNoTracking().Where(a => a.FloatType == floatType).OrderBy(a => a.Name).ToList();

    /// <summary>
    /// The items of the type, with their group, whose group is linked to the account; the query
    /// matches the item's name or its person's number.
    /// </summary>
    public async Task<IEnumerable<FloatItemGroupDto>> GetFloatGroups(FloatTypes floatType, int accountId, string query, CancellationToken cancellationToken)
    {
        var links = await ItemGroupsOfAccount(floatType, accountId)
            .Where(a => string.IsNullOrEmpty(query) || a.FloatItem.Name.Contains(query) || a.FloatItem.Person.UId.ToString() == query)
            .Take(100).ToListAsync(cancellationToken);
        return links.Select(a => new FloatItemGroupDto { FloatItem = a.FloatItem, FloatGroup = a.FloatGroup }).ToList();
    }

    public async Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroups(int accountId, FloatTypes floatType)
    {
        var links = await ItemGroupsOfAccount(floatType, accountId).ToListAsync();
        return links.Select(a => new FloatItemGroupDto { FloatItem = a.FloatItem, FloatGroup = a.FloatGroup }).ToList();
    }

    private IQueryable<FloatItemGroups> ItemGroupsOfAccount(FloatTypes floatType, int accountId) => context.FloatItemGroups
        .Where(a => a.FloatItem.FloatType == floatType && !a.FloatItem.IsDeleted && !a.FloatGroup.IsDeleted
            && a.FloatGroup.GroupAccounts.Any(g => g.AccountId == accountId))
        .Include(a => a.FloatItem).ThenInclude(a => a.Person)
        .Include(a => a.FloatGroup)
        .OrderBy(a => a.FloatItem.Name)
        .AsNoTrackingWithIdentityResolution();

    public async Task<IEnumerable<FloatGroups>> GetFloatGroupsAsync(FloatTypes floatType) => await context.FloatGroups
        .Where(a => a.FloatType == floatType)
        .Include(a => a.GroupAccounts).ThenInclude(a => a.Account)
        .Include(a => a.FloatGroupRoles).ThenInclude(a => a.Role)
        .Include(a => a.PriceType)
        .OrderBy(a => a.Name)
        .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();

    public async Task<IEnumerable<FloatGroupItem>> GetFloatGroupWithItems(FloatTypes floatType)
    {
        var groups = await context.FloatGroups.Where(a => a.FloatType == floatType)
            .Include(a => a.ItemGroups).ThenInclude(a => a.FloatItem)
            .OrderBy(a => a.Name)
            .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();
        return groups.Select(a => new FloatGroupItem
        {
            FloatGroup = a,
            FloatItems = (a.ItemGroups ?? []).Select(x => x.FloatItem).Where(x => x != null).OrderBy(x => x.Name).ToList()
        }).ToList();
    }

    public async Task<IEnumerable<FloatItems>> GetFloatItems(FloatTypes floatType, int? floatGroupId) => await context.FloatItems
        .Where(a => a.FloatType == floatType && (floatGroupId == null || a.ItemGroups.Any(g => g.FloatGroupId == floatGroupId)))
        .OrderBy(a => a.Name).AsNoTracking().ToListAsync();

    public async Task<IEnumerable<FloatItems>> GetFloats(FloatTypes floatType, int? floatGroupId, string query, CancellationToken cancellationToken) => await context.FloatItems
        .Where(a => a.FloatType == floatType && (floatGroupId == null || a.ItemGroups.Any(g => g.FloatGroupId == floatGroupId))
            && (string.IsNullOrEmpty(query) || a.Name.Contains(query)))
        .Include(a => a.Person)
        .OrderBy(a => a.Name).Take(100).AsNoTracking().ToListAsync(cancellationToken);

    private FloatGroups LoadGroup(int id) => context.FloatGroups.Where(a => a.Id == id)
        .Include(a => a.GroupAccounts).ThenInclude(a => a.Account)
        .Include(a => a.FloatGroupRoles).ThenInclude(a => a.Role)
        .Include(a => a.PriceType)
        .AsSplitQuery().AsNoTrackingWithIdentityResolution().First();

    public FloatGroups InsertFloatGroup(FloatGroups group)
    {
        var entity = new FloatGroups
        {
            FloatType = group.FloatType,
            Name = group.Name,
            CorporateType = group.CorporateType,
            SellFactorDiscountPercent = group.SellFactorDiscountPercent,
            BuyFactorDiscountPercent = group.BuyFactorDiscountPercent,
            PriceTypeId = group.PriceType?.Id ?? group.PriceTypeId,
            AvailableForAllRoles = group.AvailableForAllRoles,
            GroupAccounts = (group.GroupAccounts ?? []).Select(a => new FloatGroupAccounts { AccountId = a.Account?.Id ?? a.AccountId }).ToList(),
            FloatGroupRoles = (group.FloatGroupRoles ?? []).Select(a => new FloatGroupRoles { RoleId = a.Role?.Id ?? a.RoleId }).ToList(),
        };
        Save(() => context.FloatGroups.Add(entity));
        return LoadGroup(entity.Id);
    }

    /// <summary>Writes the group's fields and replaces its linked accounts and allowed roles by the given ones.</summary>
    public FloatGroups EditFloatGroup(FloatGroups group)
    {
        var accountIds = (group.GroupAccounts ?? []).Select(a => a.Account?.Id ?? a.AccountId).Distinct().ToList();
        var roleIds = (group.FloatGroupRoles ?? []).Select(a => a.Role?.Id ?? a.RoleId).Distinct().ToList();
        Save(() =>
        {
            var entity = context.FloatGroups.Find(group.Id);
            entity.Name = group.Name;
            entity.CorporateType = group.CorporateType;
            entity.SellFactorDiscountPercent = group.SellFactorDiscountPercent;
            entity.BuyFactorDiscountPercent = group.BuyFactorDiscountPercent;
            entity.PriceTypeId = group.PriceType?.Id ?? group.PriceTypeId;
            entity.AvailableForAllRoles = group.AvailableForAllRoles;
            entity.UpdatedAt = DateTime.Now;
            var accounts = context.FloatGroupAccounts.Where(a => a.FloatGroupId == group.Id).ToList();
            context.FloatGroupAccounts.RemoveRange(accounts.Where(a => !accountIds.Contains(a.AccountId)));
            context.FloatGroupAccounts.AddRange(accountIds.Where(id => !accounts.Any(a => a.AccountId == id)).Select(id => new FloatGroupAccounts { FloatGroupId = group.Id, AccountId = id }));
            var roles = context.FloatGroupRoles.Where(a => a.FloatGroupId == group.Id).ToList();
            context.FloatGroupRoles.RemoveRange(roles.Where(a => !roleIds.Contains(a.RoleId)));
            context.FloatGroupRoles.AddRange(roleIds.Where(id => !roles.Any(a => a.RoleId == id)).Select(id => new FloatGroupRoles { FloatGroupId = group.Id, RoleId = id }));
        });
        return LoadGroup(group.Id);
    }

    /// <summary>Flags the group deleted; its items stay.</summary>
    public void RemoveFloatGroup(FloatGroups group) => Save(() => context.FloatGroups.Find(group.Id).IsDeleted = true);

    public Task<bool> IsFloatGroupUsedInDocs(int floatGroupId) =>
        context.FloatDocArticles.AnyAsync(a => a.FloatGroupId == floatGroupId && !a.DocArticle.IsDeleted && !a.DocArticle.Doc.IsDeleted);

    public Task<bool> IsFloatItemUsedInDocs(int floatItemId) =>
        context.FloatDocArticles.AnyAsync(a => a.FloatItemId == floatItemId && !a.DocArticle.IsDeleted && !a.DocArticle.Doc.IsDeleted);

    public async Task<IEnumerable<PersonDto>> GetPersonList()
    {
        var persons = await context.FloatPersons
            .Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups).ThenInclude(a => a.FloatGroup)
            .Include(a => a.Provience)
            .Include(a => a.City)
            .OrderBy(a => a.UId)
            .AsSplitQuery().AsNoTrackingWithIdentityResolution().ToListAsync();
        return persons.Select(a => new PersonDto
        {
            Id = a.Id,
            FloatItemId = a.FloatItemId,
            UId = a.UId,
            Name = a.FloatItem?.Name,
            NationalCode = a.NationalCode,
            Mobile = a.Mobile,
            Phone = a.Phone,
            Address = a.Address,
            Province = a.Provience?.Name,
            City = a.City?.Name,
            Groups = (a.FloatItem?.ItemGroups ?? []).Select(x => x.FloatGroup).Where(x => x != null).ToList(),
        }).ToList();
    }

    public async Task<IEnumerable<FloatPersons>> GetSimplePersons() => await context.FloatPersons.AsNoTracking().ToListAsync();

    public Task<FloatPersons> GetPerson(int floatItemId) => context.FloatPersons.Where(a => a.FloatItemId == floatItemId)
        .Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups).ThenInclude(a => a.FloatGroup)
        .Include(a => a.Provience)
        .Include(a => a.City)
        .Include(a => a.Personels)
        .Include(a => a.Relations)
        .AsSplitQuery().AsNoTrackingWithIdentityResolution().FirstOrDefaultAsync();

    /// <summary>Flags the person and its float item deleted.</summary>
    public void RemovePerson(FloatPersons person) => Save(() =>
    {
        var entity = context.FloatPersons.Find(person.Id);
        entity.IsDeleted = true;
        context.FloatItems.Find(entity.FloatItemId).IsDeleted = true;
    });

    #region Cost centers and projects
    public async Task<IEnumerable<FloatCostCenters>> GetCostCenters() => await context.FloatCostCenters
        .Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups)
        .OrderBy(a => a.UId).AsNoTrackingWithIdentityResolution().ToListAsync();

    public int? GetLatestCostCenterUId() => context.FloatCostCenters.IgnoreQueryFilters().Max(a => (int?)a.UId);

    public FloatCostCenters InsertCostCenter(FloatCostCenters costCenter)
    {
        var entity = new FloatCostCenters { UId = costCenter.UId, FloatItem = NewItem(costCenter.FloatItem, FloatTypes.CostCenter) };
        Save(() => context.FloatCostCenters.Add(entity));
        return context.FloatCostCenters.Where(a => a.Id == entity.Id).Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups).AsNoTrackingWithIdentityResolution().First();
    }

    public FloatCostCenters EditCostCenter(FloatCostCenters costCenter)
    {
        EditItem(costCenter.FloatItemId > 0 ? costCenter.FloatItemId : costCenter.FloatItem.Id, costCenter.FloatItem);
        return context.FloatCostCenters.Where(a => a.Id == costCenter.Id).Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups).AsNoTrackingWithIdentityResolution().First();
    }

    public async Task<IEnumerable<FloatProjects>> GetProjects() => await context.FloatProjects
        .Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups)
        .OrderBy(a => a.UId).AsNoTrackingWithIdentityResolution().ToListAsync();

    public int? GetLatestProjectUId() => context.FloatProjects.IgnoreQueryFilters().Max(a => (int?)a.UId);

    public FloatProjects InsertProject(FloatProjects project)
    {
        var entity = new FloatProjects { UId = project.UId, FloatItem = NewItem(project.FloatItem, FloatTypes.Project) };
        Save(() => context.FloatProjects.Add(entity));
        return context.FloatProjects.Where(a => a.Id == entity.Id).Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups).AsNoTrackingWithIdentityResolution().First();
    }

    public FloatProjects EditProject(FloatProjects project)
    {
        EditItem(project.FloatItemId > 0 ? project.FloatItemId : project.FloatItem.Id, project.FloatItem);
        return context.FloatProjects.Where(a => a.Id == project.Id).Include(a => a.FloatItem).ThenInclude(a => a.ItemGroups).AsNoTrackingWithIdentityResolution().First();
    }

    /// <summary>Flags the project and its float item deleted.</summary>
    public void RemoveFloatProject(FloatProjects project) => Save(() =>
    {
        var entity = context.FloatProjects.Find(project.Id);
        entity.IsDeleted = true;
        context.FloatItems.Find(entity.FloatItemId).IsDeleted = true;
    });

    private static FloatItems NewItem(FloatItems item, FloatTypes floatType) => new()
    {
        Name = item.Name,
        FloatType = floatType,
        ItemGroups = (item.ItemGroups ?? []).Select(a => a.FloatGroup?.Id ?? a.FloatGroupId).Distinct().Select(id => new FloatItemGroups { FloatGroupId = id }).ToList()
    };

    /// <summary>Writes the item's name and replaces its groups by the given ones.</summary>
    private void EditItem(int floatItemId, FloatItems item)
    {
        var groupIds = (item.ItemGroups ?? []).Select(a => a.FloatGroup?.Id ?? a.FloatGroupId).Distinct().ToList();
        Save(() =>
        {
            var entity = context.FloatItems.Find(floatItemId);
            entity.Name = item.Name;
            entity.UpdatedAt = DateTime.Now;
            var links = context.FloatItemGroups.Where(a => a.FloatItemId == floatItemId).ToList();
            context.FloatItemGroups.RemoveRange(links.Where(a => !groupIds.Contains(a.FloatGroupId)));
            context.FloatItemGroups.AddRange(groupIds.Where(id => !links.Any(a => a.FloatGroupId == id)).Select(id => new FloatItemGroups { FloatItemId = floatItemId, FloatGroupId = id }));
        });
    }
    #endregion
}
