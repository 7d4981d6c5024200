using Velviria.Models.Entities;

namespace Velviria.Projects.Argon.Data.Repository.Contracts;

public interface IPersonRepository : IGenericRepository<FloatItems>
{
}
