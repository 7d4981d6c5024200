using Velviria.Libs.DigiScale.Data.Models;
using Velviria.Libs.DigiScale.Repository;
using Velviria.Libs.DigiScale.Repository.Contracts;
using Microsoft.EntityFrameworkCore;
using Prism.Ioc;

namespace Velviria.Libs.DigiScale;

public static class DI
{
    public static IContainerRegistry RegisterDigiScale(this IContainerRegistry containerRegistry, string connectionString)
    {
        DbContextOptionsBuilder<MizanNetContext> optionsBuilder = new();
        // The connection string is not checked here; SQL Server is first contacted when a query
        // runs.
        optionsBuilder.UseSqlServer(connectionString);

        // A new context is built for each scope, so every scope gets its own object, matching the
        // scoped repository.
        containerRegistry.RegisterInstance(optionsBuilder.Options);
        containerRegistry.RegisterScoped<MizanNetContext>();
        
        containerRegistry.RegisterScoped<IDigiRepository, DigiRepository>();

        return containerRegistry;
    }
}
