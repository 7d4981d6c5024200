using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;
using Velviria.Projects.Argon.Data.Models.General;

namespace Velviria.Projects.Argon.Data.Repository.Contracts;

public interface ICommissionRepo : IGenericRepository<ArgonCommissions>
{
    Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request);
    Task<PaginatedList<ArgCommissionDto>> GetCommissions(ListFindRequest request);
}
