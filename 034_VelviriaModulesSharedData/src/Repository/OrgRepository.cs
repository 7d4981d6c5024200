using Microsoft.EntityFrameworkCore;
using Velviria.Libs.Data;
using Velviria.Models.Org.Entities;
using Velviria.Modules.Shared.Data.Repository.Contracts;

namespace Velviria.Modules.Shared.Data.Repository
{
    // The companies the program can open, from the organizations database (OrgDataContext).
    public class OrgRepository : IOrgRepository
    {
        private readonly OrgDataContext context;

        public OrgRepository(OrgDataContext context)
        {
            this.context = context;
        }

        public async Task<IEnumerable<Organizations>> GetOrganizations()
        {
            return await context.Organizations.AsNoTracking().OrderBy(a => a.Id).ToListAsync();
        }
    }
}
