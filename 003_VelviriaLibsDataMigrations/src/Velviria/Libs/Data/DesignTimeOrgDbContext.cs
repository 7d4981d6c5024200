/*
 * Gives design-time Entity Framework tooling an OrgDataContext bound to a fixed SQL Server
 * connection with SQL authentication. This does not depend on the server or local choice made in
 * DI, and args are ignored.
 */
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Libs.Data
{
    public class DesignTimeOrgDbContext : IDesignTimeDbContextFactory<OrgDataContext>
    {
        public OrgDataContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<OrgDataContext>();
            optionsBuilder.UseSqlServer("Data Source=tcp:203.0.113.10,1434\\SQLEXPRESS01;Initial Catalog=Velviria-Cafe-Orgs-Debug;User=sa; Password = <DB_PASSWORD>;TrustServerCertificate=True");

            return new OrgDataContext(optionsBuilder.Options);
        }
    }
}
