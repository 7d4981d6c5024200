using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Modules.Accountant.Data.Repository.Contract;
using Velviria.Modules.Accountant.Data.Service.Contracts;

namespace Velviria.Modules.Accountant.Data.Services;

/// <summary>Floats (persons, projects, cost centers) as the shared float service gives them, plus the items of one group.</summary>
public class FloatService : IFloatService
{
    private readonly ISharedFloatService sharedService;
    private readonly IAccountRepository repository;
    private readonly DatabaseContext context;

    public FloatService(ISharedFloatService sharedService, IAccountRepository repository, DatabaseContext context)
    {
        this.sharedService = sharedService;
        this.repository = repository;
        this.context = context;
    }

    public IEnumerable<FloatGroups> GetFloatGroups(FloatTypes floatType) => sharedService.GetFloatGroups(floatType).AsNoTracking().ToList();

    public IEnumerable<FloatItems> GetFloatItems(FloatTypes? floatType = null) =>
        sharedService.GetFloatItems(floatType).Where(a => floatType == null || a.FloatType == floatType).AsNoTracking().ToList();

    public async Task<IEnumerable<FloatItems>> GetFloatItemsByGroup(int floatGroupId, FloatTypes floatType) => await context.FloatItems
        .Where(a => a.FloatType == floatType && a.ItemGroups.Any(g => g.FloatGroupId == floatGroupId))
        .Include(a => a.Person)
        .AsNoTrackingWithIdentityResolution().ToListAsync();

    public Task<FloatPersons> GetPerson(int floatItemId) => repository.GetPerson(floatItemId);

    public Task<ListResponseBase<FloatPersons>> GetPersons() => sharedService.GetPersons();
}
