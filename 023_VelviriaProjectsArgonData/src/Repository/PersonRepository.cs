/*
 * Binds a repository of FloatItems entities to IPersonRepository, adding only a constructor that
 * passes context and mapper to the generic base.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities;
using Velviria.Projects.Argon.Data.Repository.Contracts;
using MapsterMapper;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Argon.Data.Repository;

public class PersonRepository : GenericRepository<FloatItems>, IPersonRepository
{
    public PersonRepository(DatabaseContext context, IMapper mapper) : base(context, mapper)
    {
    }
}
