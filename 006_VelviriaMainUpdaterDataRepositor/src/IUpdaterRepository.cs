using System.Collections.Generic;
using System.Threading.Tasks;
using Velviria.Main.Updater.Data.Models.Entities;

namespace Velviria.Main.Updater.Data.Repository
{
    public interface IUpdaterRepository
    {
        Task<Launchers> GetLatestLauncher();
        Task<Dictionary<string, ModuleVersions>> GetLatestModuleVersions(List<string> moduleNames);
        Task<Launchers> GetLauncher(string version);
    }
}
