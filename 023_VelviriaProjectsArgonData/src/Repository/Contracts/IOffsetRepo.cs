using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;

namespace Velviria.Projects.Argon.Data.Repository.Contracts;

public interface IOffsetRepo : IGenericRepository<ArgOffsets>
{
    Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request);
}
