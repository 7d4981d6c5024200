using Velviria.Models.Entities;
using Velviria.Projects.Caldalin.Models.Dtos;
using Velviria.Projects.Caldalin.Models.Repository.Contracts;
using Velviria.Projects.Caldalin.Models.Service.Contracts;

namespace Velviria.Projects.Caldalin.Models.Service;
public class CaldalinService : ICaldalinService
{
    private readonly ICaldalinRepository repository;
    public CaldalinService(ICaldalinRepository repository)
    {
        this.repository = repository;
    }

    public async Task<CaldalinCharge> AddCharge(CaldalinCharge charge) => await repository.AddCharge(charge);

    public async Task<IEnumerable<CaldalinChargeDto>> GetCharges() => await repository.GetCharges();

    public async Task<List<CaldalinPersons>> GetPersons() => await repository.GetPersons();

    public async Task RemoveCharge(CaldalinCharge charge) => await repository.RemoveCharge(charge);
}
