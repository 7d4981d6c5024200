using Velviria.Models.Org.Entities;

namespace Velviria.Modules.Shared.Data.Repository.Contracts
{
    public interface IOrgRepository
    {
        Task<IEnumerable<Organizations>> GetOrganizations();
    }
}
