using Velviria.Models.Dtos;
using Velviria.Modules.Events.Data.Models;

namespace Velviria.Modules.Events.Data.Repository
{
    public interface IEventRepository
    {
        Task<List<ChequeDto>> GetCheques(FilterChequeRequest request);
    }
}
