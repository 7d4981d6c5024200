using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;

namespace Velviria.Projects.Argon.Data.Repository.Contracts;

public interface IBuyRepo : IGenericRepository<TrBuyFactors>
{
    Task<List<ArgBalanceItemDto>> GetBalanceItems(PersonFindRequest request);
}
