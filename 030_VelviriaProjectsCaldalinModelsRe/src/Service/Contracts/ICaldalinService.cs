using Velviria.Models.Entities;
using Velviria.Projects.Caldalin.Models.Dtos;

namespace Velviria.Projects.Caldalin.Models.Service.Contracts;
public interface ICaldalinService
{
    Task<CaldalinCharge> AddCharge(CaldalinCharge charge);
    Task<IEnumerable<CaldalinChargeDto>> GetCharges();
    Task<List<CaldalinPersons>> GetPersons();
    Task RemoveCharge(CaldalinCharge charge);
}
