using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Velviria.Tests;

/// <summary>
/// The program's DatabaseContext over SQLite in memory (the stand-in for SQL Server), registered
/// as Velviria.Libs.Data.DI registers it, plus whatever the caller registers (e.g. the real
/// Velviria.Libs.Data.Shared.DI.RegsiterData or a module's services).
/// </summary>
public sealed class TestDb : IDisposable
{
    private readonly SqliteConnection connection = new("DataSource=:memory:");
    private readonly IServiceScope scope;

    public TestDb(Action<IServiceCollection> register = null)
    {
        connection.Open();
        var services = new ServiceCollection();
        services.AddDbContext<DatabaseContext>(options => options.UseSqlite(connection), ServiceLifetime.Scoped, ServiceLifetime.Scoped);
        services.AddSingleton<DbInitializer>(provider => new DbInitializer(provider.CreateScope().ServiceProvider.GetRequiredService<DatabaseContext>()));
        register?.Invoke(services);
        scope = services.BuildServiceProvider().CreateScope();
        Context.Database.EnsureCreated();
    }

    /// <summary>An empty Dapper connection for the parts that take one: their T-SQL paths are not run over SQLite.</summary>
    public static readonly DapperConnection NoDapper = (DapperConnection)RuntimeHelpers.GetUninitializedObject(typeof(DapperConnection));

    /// <summary>The empty Dapper connection and the shared services as Velviria.Libs.Data.Shared.DI.RegsiterData registers them.</summary>
    public static void AddShared(IServiceCollection services)
    {
        services.AddSingleton(NoDapper);
        Velviria.Libs.Data.Shared.DI.RegsiterData(services);
    }

    public IServiceProvider Services => scope.ServiceProvider;
    public DatabaseContext Context => Get<DatabaseContext>();
    public T Get<T>() => Services.GetRequiredService<T>();

    /// <summary>A fresh context on the same database, to read what was really stored.</summary>
    public DatabaseContext NewContext() => new(new DbContextOptionsBuilder<DatabaseContext>().UseSqlite(connection).Options);

    public void Dispose()
    {
        scope.Dispose();
        connection.Dispose();
    }
}
