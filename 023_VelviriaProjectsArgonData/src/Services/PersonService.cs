using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models.Dtos;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using Velviria.Projects.Argon.Data.Services.Contracts;

namespace Velviria.Projects.Argon.Data.Services;

public class PersonService : IPersonService
{
    private readonly IPersonRepository personRepository;

    public PersonService(IPersonRepository personRepository)
    {
        this.personRepository = personRepository;
    }

    /// <summary>
    /// The float items that are persons, the exchange's users.
    /// </summary>
    public async Task<List<ArgPersonDto>> GetPersons() =>
        await personRepository.GetList<ArgPersonDto>(a => a.FloatType == FloatTypes.Person);
}
