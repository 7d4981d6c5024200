using Velviria.Projects.Argon.Data.Models.Dtos;

namespace Velviria.Projects.Argon.Data.Services.Contracts;

public interface IPersonService
{
    Task<List<ArgPersonDto>> GetPersons();
}
