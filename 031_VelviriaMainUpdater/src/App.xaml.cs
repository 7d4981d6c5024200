using System.Configuration;
using System.IO;
using System.Windows;
using Microsoft.EntityFrameworkCore;
using Velviria.Main.Updater.Data.Context;
using Velviria.Main.Updater.Data.Repository;
using Velviria.Main.Updater.Data.Service;

namespace Velviria.Main.Updater;

// Started by the launcher (from its folder, the current directory): shows what the update service
// finds for the launcher and the modules there.
public partial class App : Application
{
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var window = new MainWindow();
        window.Show();
        try
        {
            var options = new DbContextOptionsBuilder<UpdaterContext>().UseSqlServer(ConfigurationManager.AppSettings["UpdaterConnectionString"]).Options;
            var service = new UpdaterService(new UpdaterRepository(new UpdaterContext(options)));
            window.DataContext = await UpdateCheck.Run(service, Directory.GetCurrentDirectory());
        }
        catch (Exception ex)
        {
            window.DataContext = new UpdateCheck { Status = "مشکل در بررسی بروزرسانی: " + ex.Message };
        }
    }
}
