using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Models.Find;

namespace Velviria.Projects.Argon.Data.Services.Contracts;

public interface IBalanceService
{
    Task<List<ArgWeightBalanceDto>> GetPersonBalance(PersonFindRequest request);
}
