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

        // One context is built here and registered as an instance, so every resolve gets this same
        // object, while the repository is scoped.
        MizanNetContext context = new(optionsBuilder.Options);
        containerRegistry.RegisterInstance(context);
        
        containerRegistry.RegisterScoped<IDigiRepository, DigiRepository>();

        return containerRegistry;
    }
}
