using Velviria.Main.Updater.Data.Models.Entities;

namespace Velviria.Main.Updater.Data.Service
{
    public interface IUpdaterService
    {
        Task<(string Version, Launchers Launcher)> GetCurrentLauncherVersion(string currentDirectory);
        Task<Launchers> GetLatestVersion();
        Dictionary<string, Version> GetModuleVersions(string currentDirectory);
        Task<Dictionary<string, ModuleVersions>> GetLatestModuleVersions(List<string> moduleNames);
    }
}
