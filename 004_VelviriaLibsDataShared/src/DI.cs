using Microsoft.Extensions.DependencyInjection;
using Velviria.Libs.Data.Shared.Clients;
using Velviria.Libs.Data.Shared.Repositories.Account;
using Velviria.Libs.Data.Shared.Repositories.Account.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Exchequer;
using Velviria.Libs.Data.Shared.Repositories.Exchequer.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Float;
using Velviria.Libs.Data.Shared.Repositories.Float.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Module;
using Velviria.Libs.Data.Shared.Repositories.Module.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Production;
using Velviria.Libs.Data.Shared.Repositories.Production.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Salary;
using Velviria.Libs.Data.Shared.Repositories.Salary.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Sms;
using Velviria.Libs.Data.Shared.Repositories.Sms.Contracts;
using Velviria.Libs.Data.Shared.Repositories.Trade;
using Velviria.Libs.Data.Shared.Repositories.Trade.Contracts;
using Velviria.Libs.Data.Shared.Repositories.User;
using Velviria.Libs.Data.Shared.Repositories.User.Contracts;
using Velviria.Libs.Data.Shared.Services.Account;
using Velviria.Libs.Data.Shared.Services.Account.Contracts;
using Velviria.Libs.Data.Shared.Services.Exchequer;
using Velviria.Libs.Data.Shared.Services.Exchequer.Contracts;
using Velviria.Libs.Data.Shared.Services.Float;
using Velviria.Libs.Data.Shared.Services.Float.Contracts;
using Velviria.Libs.Data.Shared.Services.Production;
using Velviria.Libs.Data.Shared.Services.Production.Contracts;
using Velviria.Libs.Data.Shared.Services.Salary;
using Velviria.Libs.Data.Shared.Services.Salary.Contracts;
using Velviria.Libs.Data.Shared.Services.Sms;
using Velviria.Libs.Data.Shared.Services.Sms.Contracts;
using Velviria.Libs.Data.Shared.Services.Trade;
using Velviria.Libs.Data.Shared.Services.Trade.Contracts;
using Velviria.Libs.Data.Shared.Services.User;
using Velviria.Libs.Data.Shared.Services.User.Contracts;

namespace Velviria.Libs.Data.Shared;

public static class DI
{
    /// <summary>
    /// Registers the shared repositories and services. They are scoped like the DatabaseContext
    /// they use (Velviria.Libs.Data.DI registers it first), so one scope shares one context.
    /// </summary>
    public static void RegsiterData(this IServiceCollection services)
    {
        services.AddScoped<ISharedAccountRepository, SharedAccountRepository>();
        services.AddScoped<ISharedFloatRepository, SharedFloatRepository>();
        services.AddScoped<ISharedExchequerRepository, SharedExchequerRepository>();
        services.AddScoped<ISharedProductionRepository, SharedProductionRepository>();
        services.AddScoped<ISharedTradeRepository, SharedTradeRepository>();
        services.AddScoped<ISharedUserRepository, SharedUserRepository>();
        services.AddScoped<ISharedSalaryRepo, SharedSalaryRepo>();
        services.AddScoped<ISharedSmsRepository, SharedSmsRepository>();
        services.AddScoped<IModuleRepository, ModuleRepository>();

        services.AddScoped<ISharedAccountService, SharedAccountService>();
        services.AddScoped<ISharedFloatService, SharedFloatService>();
        services.AddScoped<ISharedTradeServices, SharedTradeServices>();
        services.AddScoped<ISharedExchequerService, SharedExchequerService>();
        services.AddScoped<ISharedUserService, SharedUserService>();
        services.AddScoped<ISharedSalaryService, SharedSalaryService>();
        services.AddScoped<ISharedProductionService, SharedProductionService>();
        services.AddScoped<ISharedSmsService, SharedSmsService>();

        services.AddSingleton<SmsClient>();
    }
}
