/*
 * Boots the Prism application with a DryIoc container, which discovers modules from a directory
 * catalog, initializes them and resolves the main window as the shell. On startup it also selects
 * Farsi through the configuration helper, sets the calling thread's culture and registers
 * component license keys. Unhandled exceptions on the UI dispatcher are shown to the user rather
 * than ending the process.
 */
using Velviria.Libs.Core.Extensions;
using Velviria.Libs.Data;
using Velviria.Libs.Core.Helpers;
using Velviria.Main.Launcher.Views;
using Velviria.Models.Enums;
using PersianToolkit;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Modularity;
using Stimulsoft.Base;
using Syncfusion.Licensing;
using System;
using System.Globalization;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.Logging;
using Velviria.Models.Dtos;

namespace Velviria.Main.Launcher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            #region --- Syncfusion License ---

            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            #endregion

            // Loads the modules found by the catalog before the shell is resolved.
            this.InitializeModules();

            return Container.Resolve<MainWindow>();
        }
     
        protected override IModuleCatalog CreateModuleCatalog()
        {
            // With a single argument this is simply "Modules", so the folder is resolved against
            // the process's current working directory.
            var path = Path.Combine("Modules");
            var catalog = new DirectoryModuleCatalog() { ModulePath = path };
            return catalog;
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ConfigHelper.Instance.SetLanguage(ConfigHelper.Language.Farsi);
            
            // This affects only the startup thread, which is the UI thread; other threads keep
            // their own culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fa-Ir", true);
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;

            #region --- Stimulsoft license ---

            StiLicense.Key = "YOUR_STIMULSOFT_LICENSE_KEY";
            #endregion
            
        }
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show("Exception: " + e.Exception.Message);
            if (e.Exception.InnerException != null)
            {
                MessageBox.Show("Inner Exception: " + e.Exception.InnerException.Message);
            }

            // Marking the exception handled keeps the application running after the message boxes
            // close.
            e.Handled = true;
        }
    }
}
