using Velviria.Main.Updater.Data.Service;

namespace Velviria.Main.Updater;

public record ModuleUpdate(string Name, Version Current, string Latest, bool HasNewVersion);

// The launcher's installed and latest released versions, and each module whose released version is
// greater than the installed one (the comparison the launcher's login makes).
public class UpdateCheck
{
    public string CurrentVersion { get; init; }
    public string LatestVersion { get; init; }
    public bool HasNewVersion { get; init; }
    public List<ModuleUpdate> Modules { get; init; } = new();
    public string Status { get; init; }

    public static async Task<UpdateCheck> Run(IUpdaterService service, string currentDirectory)
    {
        var (version, launcher) = await service.GetCurrentLauncherVersion(currentDirectory);
        if (launcher == null)
            return new UpdateCheck { CurrentVersion = version, Status = "نسخه نرم افزار در سرور بروزرسانی یافت نشد" };

        var latest = await service.GetLatestVersion();
        var current = service.GetModuleVersions(currentDirectory);
        var latestModules = await service.GetLatestModuleVersions(current.Keys.ToList());
        var modules = current.Where(a => latestModules.ContainsKey(a.Key))
            .Select(a => new ModuleUpdate(a.Key, a.Value, latestModules[a.Key].Version, new Version(latestModules[a.Key].Version).CompareTo(a.Value) > 0))
            .ToList();
        var launcherIsNewer = new Version(latest.Version).CompareTo(new Version(launcher.Version)) > 0;
        return new UpdateCheck
        {
            CurrentVersion = version,
            LatestVersion = latest.Version,
            Modules = modules,
            HasNewVersion = launcherIsNewer || modules.Any(a => a.HasNewVersion),
            Status = launcherIsNewer || modules.Any(a => a.HasNewVersion) ? "بروزرسانی جدیدی موجود است" : "نرم افزار بروز است",
        };
    }
}
