/*
 * Registers the data layer on a service collection. One connection string is chosen from the
 * settings and shared by two consumers: the Entity Framework context, which gets a new instance
 * per scope, and a single Dapper connection. A database initializer is also added as a singleton.
 */
using System.Collections.Specialized;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace Velviria.Libs.Data
{
    public static class DI
    {
        public static void RegsiterData(this IServiceCollection services,NameValueCollection appSettings, int numVM,string databaseName)
        {
            string connectionString;
            // bool.Parse throws if IsServer is missing or is not true or false, so registration
            // stops before any service is added.
            var isServer = bool.Parse(appSettings["IsServer"]);


            if (isServer)
            {
                connectionString = $"Data Source={cld(numVM)};Initial Catalog={databaseName};User={appSettings["ServerDbUser"]}; Password = {appSettings["ServerDbPassword"]};MultipleActiveResultSets=True;TrustServerCertificate=True";
            }
            else
            {
                // The local branch reads LocalConnectionString through ConfigurationManager, not
                // from the appSettings argument.
                connectionString = System.Configuration.ConfigurationManager.AppSettings["LocalConnectionString"];
            }

            services.AddDbContext<DatabaseContext>(options => options.UseSqlServer(connectionString), ServiceLifetime.Scoped, ServiceLifetime.Scoped);

            services.AddSingleton(provider =>
            {
                return new DapperConnection(connectionString);
            });

            services.AddSingleton<DbInitializer>();
        }

        internal static object cld(int numVM)
        {
            // Only 2 picks the first server. Every other value, including 0 or a negative number,
            // falls through to the named instance.
            if (numVM == 2)
                return "tcp:203.0.113.20,1433";
            else
                return "tcp:203.0.113.10,1434\\SQLEXPRESS01";
        }
    }
}
