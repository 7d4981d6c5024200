// Stand-in for Prism (not served here): PrismApplication (container, module catalog, shell start-up) and PrismContainerExtension.Current.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism.DryIoc
{
    public static class PrismContainerExtension
    {
        public static IContainerExtension Current
        {
            get
            {
                if (ContainerLocator.Current == null) ContainerLocator.SetContainerExtension(new ContainerExtension());
                return ContainerLocator.Current;
            }
        }
    }

    public abstract class PrismApplication : Application
    {
        private IContainerExtension _containerExtension;
        private IModuleCatalog _moduleCatalog;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Initialize();
        }

        protected virtual void Initialize()
        {
            _containerExtension = CreateContainerExtension();
            ContainerLocator.SetContainerExtension(_containerExtension);
            _moduleCatalog = CreateModuleCatalog();
            RegisterRequiredTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            ConfigureModuleCatalog(_moduleCatalog);

            var shell = CreateShell();
            if (shell != null)
            {
                ViewModelLocator.AutoWireIfNeeded(shell);
                InitializeShell(shell);
            }
            InitializeModules();
            OnInitialized();
        }

        protected virtual IContainerExtension CreateContainerExtension() => PrismContainerExtension.Current;

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(typeof(IModuleCatalog), _moduleCatalog);
            containerRegistry.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
            containerRegistry.RegisterSingleton(typeof(IModuleManager), typeof(ModuleManager));
            containerRegistry.RegisterSingleton(typeof(IRegionManager), typeof(RegionManager));
            containerRegistry.RegisterSingleton(typeof(IDialogService), typeof(DialogService));
        }

        protected virtual void RegisterTypes(IContainerRegistry containerRegistry) { }

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell) => MainWindow = shell;

        protected virtual void InitializeModules() => ((IModuleManager)_containerExtension.Resolve(typeof(IModuleManager))).Run();

        protected virtual void OnInitialized() => MainWindow?.Show();
    }
}
