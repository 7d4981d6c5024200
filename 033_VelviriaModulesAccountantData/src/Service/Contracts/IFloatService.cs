using Velviria.Models.Dtos.Common.Response;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Accountant.Data.Service.Contracts;

public interface IFloatService
{
    IEnumerable<FloatGroups> GetFloatGroups(FloatTypes floatType);
    IEnumerable<FloatItems> GetFloatItems(FloatTypes? floatType = null);
    Task<IEnumerable<FloatItems>> GetFloatItemsByGroup(int floatGroupId, FloatTypes floatType);
    Task<FloatPersons> GetPerson(int floatItemId);
    Task<ListResponseBase<FloatPersons>> GetPersons();
}
