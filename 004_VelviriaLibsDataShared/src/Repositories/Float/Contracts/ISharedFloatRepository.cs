using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Repositories.Float.Contracts;

public interface ISharedFloatRepository
{
    IEnumerable<FloatGroups> GetFloatGroupsWithAccounts(FloatTypes floatType);
    IQueryable<FloatGroups> GetFloatGroups(FloatTypes floatType);
    Task<IEnumerable<FloatDocArticles>> GetFloatRemains(FloatRequest req);
    Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroupDtos(FloatTypes? floatType = null);
    FloatPersons GetSystemPerson();
    IQueryable<FloatItems> GetFloatItems(FloatTypes? floatType);
    Task<IEnumerable<FloatPersons>> GetPersons();
    Task<FloatPersons> GetPerson(int floatItemId);
    Task<FloatPersons> InsertPerson(FloatPersons person, int floatGroupId);
}
