using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.General;

namespace Velviria.Projects.Argon.Data.Services.Contracts;

public interface ICommissionService
{
    Task<PaginatedList<ArgCommissionDto>> GetCommissions(ListFindRequest request);
}
