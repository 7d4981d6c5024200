using System.Reflection;
using System.Reflection.Emit;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Velviria.Main.Updater.Data.Context;
using Velviria.Main.Updater.Data.Models.Entities;
using Velviria.Main.Updater.Data.Repository;
using Velviria.Main.Updater.Data.Service;
using Xunit;

namespace Velviria.Tests.Updater;

public sealed class UpdateCheckTests : IDisposable
{
    private readonly SqliteConnection connection = new("DataSource=:memory:");
    private readonly string dir = Directory.CreateTempSubdirectory("velviria-updater").FullName;
    private readonly DbContextOptions<UpdaterContext> options;

    public UpdateCheckTests()
    {
        connection.Open();
        options = new DbContextOptionsBuilder<UpdaterContext>().UseSqlite(connection).Options;
        using var c = new UpdaterContext(options);
        c.Database.EnsureCreated();
        var salary = new AppModules { Name = "Velviria.Modules.Salary" };
        var production = new AppModules { Name = "Velviria.Modules.Production" };
        c.AddRange(
            new Launchers { Version = "1.2.0.0", CompatibleModules = [new LauncherModules { Module = salary }] },
            new Launchers { Version = "1.3.0.0" },
            new ModuleVersions { Module = salary, Version = "1.0.0.0" },
            new ModuleVersions { Module = salary, Version = "1.1.0.0" },
            new ModuleVersions { Module = production, Version = "2.0.0.0" },
            new ModuleVersions { Module = new AppModules { Name = "Velviria.Modules.Sms" }, Version = "9.0.0.0" });
        c.SaveChanges();
    }

    private IUpdaterService Service() => new UpdaterService(new UpdaterRepository(new UpdaterContext(options)));

    private static void WriteAssembly(string path, string name, string version)
    {
        var builder = new PersistedAssemblyBuilder(new AssemblyName(name) { Version = new Version(version) }, typeof(object).Assembly);
        builder.DefineDynamicModule(name);
        builder.Save(path);
    }

    [Fact]
    public async Task The_login_check_reads_versions_on_disk_and_finds_a_newer_module_but_not_an_equal_one()
    {
        WriteAssembly(Path.Combine(dir, UpdaterService.LauncherFileName), "Velviria.Main.Launcher", "1.2.0.0");
        var modules = Directory.CreateDirectory(Path.Combine(dir, UpdaterService.ModulesFolder)).FullName;
        WriteAssembly(Path.Combine(modules, "Velviria.Modules.Salary.dll"), "Velviria.Modules.Salary", "1.0.0.0");
        WriteAssembly(Path.Combine(modules, "Velviria.Modules.Production.dll"), "Velviria.Modules.Production", "2.0.0.0");
        File.WriteAllBytes(Path.Combine(modules, "native.dll"), [1, 2, 3]);
        var service = Service();

        var (version, launcher) = await service.GetCurrentLauncherVersion(dir);
        Assert.Equal("1.2.0.0", version);
        Assert.Equal("Velviria.Modules.Salary", Assert.Single(launcher.CompatibleModules).Module.Name);
        Assert.Equal("1.3.0.0", (await service.GetLatestVersion()).Version);

        var current = service.GetModuleVersions(dir);
        Assert.Equal(["Velviria.Modules.Production", "Velviria.Modules.Salary"], current.Keys.Order());
        var latest = await service.GetLatestModuleVersions(current.Keys.ToList());
        Assert.Equal(2, latest.Count);
        // The login screen's rule: a module is outdated when the released version is greater.
        var outdated = current.Where(a => new Version(latest[a.Key].Version).CompareTo(a.Value) > 0).Select(a => a.Key);
        Assert.Equal(["Velviria.Modules.Salary"], outdated);
    }

    [Fact]
    public async Task A_missing_launcher_file_or_an_unreleased_version_gives_no_launcher()
    {
        var service = Service();
        Assert.Equal((null, null), await service.GetCurrentLauncherVersion(dir));
        Assert.Empty(service.GetModuleVersions(dir));

        WriteAssembly(Path.Combine(dir, UpdaterService.LauncherFileName), "Velviria.Main.Launcher", "1.2.5.0");
        var (version, launcher) = await service.GetCurrentLauncherVersion(dir);
        Assert.Equal("1.2.5.0", version);
        Assert.Null(launcher);
    }

    [Fact]
    public async Task The_latest_launcher_and_module_versions_are_compared_as_numbers()
    {
        using (var c = new UpdaterContext(options))
        {
            var production = c.Set<AppModules>().Single(a => a.Name == "Velviria.Modules.Production");
            c.AddRange(
                new Launchers { Version = "1.10.0.0" },
                new ModuleVersions { Module = production, Version = "2.9.0.0" },
                new ModuleVersions { Module = production, Version = "2.10.0.0" });
            c.SaveChanges();
        }
        var service = Service();

        Assert.Equal("1.10.0.0", (await service.GetLatestVersion()).Version);
        Assert.Equal("2.10.0.0", (await service.GetLatestModuleVersions(["Velviria.Modules.Production"]))["Velviria.Modules.Production"].Version);
    }

    public void Dispose()
    {
        connection.Dispose();
        Directory.Delete(dir, true);
    }
}
