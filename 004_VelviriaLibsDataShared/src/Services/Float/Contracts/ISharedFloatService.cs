using Velviria.Models.Dtos;
using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Libs.Data.Shared.Services.Float.Contracts;

public interface ISharedFloatService
{
    Task<FloatPersons> InsertPerson(FloatPersons person, int floatGroupId);
    FloatPersons GetSystemPerson();
    Task<IEnumerable<FloatItemGroupDto>> GetFloatItemGroups(FloatTypes floatType);
    IEnumerable<FloatGroups> GetFloatGroupsWithAccounts(FloatTypes floatType = FloatTypes.Person);
    Task<Dictionary<int, decimal>> GetFloatRemains(FloatRequest floatRequest);
    IQueryable<FloatItems> GetFloatItems(FloatTypes? floatType);
    IQueryable<FloatGroups> GetFloatGroups(FloatTypes floatType);
    Task<ListResponseBase<FloatPersons>> GetPersons();
    Task<FloatPersons> GetPerson(int floatItemId);
}
