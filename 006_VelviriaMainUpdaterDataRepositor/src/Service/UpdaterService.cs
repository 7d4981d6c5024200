using System.Reflection;
using Velviria.Main.Updater.Data.Models.Entities;
using Velviria.Main.Updater.Data.Repository;

namespace Velviria.Main.Updater.Data.Service
{
    public class UpdaterService : IUpdaterService
    {
        public const string LauncherFileName = "Velviria.Main.Launcher.dll";
        public const string ModulesFolder = "Modules";

        private readonly IUpdaterRepository repository;

        public UpdaterService(IUpdaterRepository repository)
        {
            this.repository = repository;
        }

        // The launcher's assembly version on disk, and its row in the update database; the row
        // is null when that version was never released, the version null when the file is missing.
        public async Task<(string Version, Launchers Launcher)> GetCurrentLauncherVersion(string currentDirectory)
        {
            var version = ReadVersion(Path.Combine(currentDirectory, LauncherFileName))?.ToString();
            if (version == null)
                return (null, null);
            return (version, await repository.GetLauncher(version));
        }

        public async Task<Launchers> GetLatestVersion()
        {
            return await repository.GetLatestLauncher();
        }

        // Module assembly name -> version, for every assembly in the Modules folder the
        // launcher's module catalog loads from.
        public Dictionary<string, Version> GetModuleVersions(string currentDirectory)
        {
            var result = new Dictionary<string, Version>();
            var folder = Path.Combine(currentDirectory, ModulesFolder);
            if (!Directory.Exists(folder))
                return result;
            foreach (var file in Directory.GetFiles(folder, "*.dll"))
            {
                var version = ReadVersion(file);
                if (version != null)
                    result[Path.GetFileNameWithoutExtension(file)] = version;
            }
            return result;
        }

        public async Task<Dictionary<string, ModuleVersions>> GetLatestModuleVersions(List<string> moduleNames)
        {
            return await repository.GetLatestModuleVersions(moduleNames);
        }

        static Version ReadVersion(string path)
        {
            if (!File.Exists(path))
                return null;
            try
            {
                return AssemblyName.GetAssemblyName(path).Version;
            }
            catch (BadImageFormatException)
            {
                // A native library in the folder has no assembly version.
                return null;
            }
        }
    }
}
