using Velviria.Main.Updater.Data.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Main.Updater.Data.Context
{
    // The update server's database of released launcher and module versions.
    public class UpdaterContext : DbContext
    {
        public UpdaterContext(DbContextOptions<UpdaterContext> options) : base(options)
        {
        }

        public DbSet<Launchers> Launchers { get; set; }
        public DbSet<AppModules> Modules { get; set; }
        public DbSet<ModuleVersions> ModuleVersions { get; set; }
        public DbSet<LauncherModules> LauncherModules { get; set; }
    }
}
