/*
 * Lets design-time Entity Framework tooling, such as migrations, build a DatabaseContext without
 * the application's service setup. It uses a fixed local SQL Server Express connection with
 * Windows authentication and ignores args.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace Velviria.Libs.Data
{
    class DesignTimeDbContext : IDesignTimeDbContextFactory<DatabaseContext>
    {
        public DatabaseContext CreateDbContext(string[] args)
        {
            var optionsBuilder = new DbContextOptionsBuilder<DatabaseContext>();
            optionsBuilder.UseSqlServer("Data Source=.\\SqlExpress;Initial Catalog=Velviria-Syvetix;Integrated Security=True;Pooling=False;MultipleActiveResultSets=True;TrustServerCertificate=True;");

            return new DatabaseContext(optionsBuilder.Options);
        }
    }
}
