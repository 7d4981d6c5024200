/*
 * Entity Framework context for organizations. Building its model calls SeedOrgs, so the seeded
 * organization becomes part of the model and of any migrations generated from it.
 */
using Microsoft.EntityFrameworkCore;
using Velviria.Models.Org.Entities;

namespace Velviria.Libs.Data
{
    public class OrgDataContext : DbContext
    {
        public OrgDataContext(DbContextOptions options) : base(options)
        {
        }
        public DbSet<Organizations> Organizations { get; set; }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.SeedOrgs();

        }
    }
}
