/*
 * Reads updater data through the Entity Framework context without change tracking. It finds the
 * newest launcher, finds the newest version of each named module, and loads one launcher by exact
 * version with its compatible modules. Newest is chosen in memory by parsing the version strings
 * after all candidate rows are loaded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velviria.Main.Updater.Data.Context;
using Velviria.Main.Updater.Data.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Main.Updater.Data.Repository
{
    public class UpdaterRepository : IUpdaterRepository
    {
        private readonly UpdaterContext context;

        public UpdaterRepository(UpdaterContext context)
        {
            this.context = context;
        }

        public async Task<Launchers> GetLatestLauncher() {
            // Version is a string, so it is parsed to compare numerically; unparsable values sort last.
            var launchers = await context.Set<Launchers>().AsNoTracking().ToListAsync();
            // Returns null for an empty table; "1.10" outranks "1.9" here, unlike plain string
            // ordering.
            return launchers.OrderByDescending(a => System.Version.TryParse(a.Version, out var v) ? v : new System.Version()).FirstOrDefault();
        }
        public async Task<Dictionary<string, ModuleVersions>> GetLatestModuleVersions(List<string> moduleNames)
        {
            var versions = await context.Set<ModuleVersions>().Where(a => moduleNames.Contains(a.Module.Name)).Include(a => a.Module).AsNoTracking().ToListAsync();
            // Picks one newest row per module id and keys it by module name; requested names with
            // no versions are absent from the result.
            return versions.GroupBy(a => a.ModuleId).Select(a => a.OrderByDescending(x => System.Version.TryParse(x.Version, out var v) ? v : new System.Version()).First()).ToDictionary(a => a.Module.Name, a => a);
        }
        public async Task<Launchers> GetLauncher(string version)
        {
            // Matches the version string exactly, so "1.0" does not find "1.0.0". Returns null
            // when nothing matches.
            return await context.Set<Launchers>().Include(a => a.CompatibleModules).ThenInclude(a => a.Module).AsNoTracking().AsSplitQuery().FirstOrDefaultAsync(a => a.Version == version);
        }
    }
}
