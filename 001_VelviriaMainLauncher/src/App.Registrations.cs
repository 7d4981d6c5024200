using System.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Velviria.Libs.Data;
using Velviria.Main.Launcher.ViewModels;
using Velviria.Main.Launcher.Views;
using Velviria.Main.Updater.Data.Context;
using Velviria.Main.Updater.Data.Repository;
using Velviria.Main.Updater.Data.Service;
using Velviria.Modules.Events.Data.Repository;
using Velviria.Modules.Shared.Data.Repository;
using Velviria.Modules.Shared.Data.Repository.Contracts;

namespace Velviria.Main.Launcher
{
    public partial class App
    {
        // What the shell resolves before a company is chosen: the organizations database, the update
        // check and the launcher's dialogs. The company's own services (Velviria.Libs.Data.DI and
        // Velviria.Libs.Data.Shared.DI) are added by MainWindowViewModel once the company is known.
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            var settings = ConfigurationManager.AppSettings;
            var orgOptions = new DbContextOptionsBuilder<OrgDataContext>().UseSqlServer(settings["OrgConnectionString"]).Options;
            var updaterOptions = new DbContextOptionsBuilder<UpdaterContext>().UseSqlServer(settings["UpdaterConnectionString"]).Options;

            containerRegistry.RegisterServices(s =>
            {
                s.AddScoped(_ => new OrgDataContext(orgOptions));
                s.AddScoped<IOrgRepository, OrgRepository>();
                s.AddScoped(_ => new UpdaterContext(updaterOptions));
                s.AddScoped<IUpdaterRepository, UpdaterRepository>();
                s.AddScoped<IUpdaterService, UpdaterService>();
                s.AddScoped<IEventRepository, EventRepository>();
            });

            containerRegistry.RegisterDialog<AuthDView, AuthDViewModel>();
            containerRegistry.RegisterDialog<CompanyDView, CompanyDViewModel>();
            containerRegistry.RegisterDialog<LoginDView, LoginDViewModel>();
            containerRegistry.RegisterDialog<SaleMaliDView, SaleMaliDViewModel>();
            containerRegistry.RegisterDialog<SettingsDView, SettingsDViewModel>();
            containerRegistry.RegisterDialog<RolesDView, SettingsDViewModel>();
            containerRegistry.RegisterDialog<NotificationsDView, NotificationsDViewModel>();
            containerRegistry.RegisterDialog<MessageDView, MessageDViewModel>();
            containerRegistry.RegisterDialog<VelviriaEventsDView, VelviriaEventsDViewModel>();
        }
    }
}
