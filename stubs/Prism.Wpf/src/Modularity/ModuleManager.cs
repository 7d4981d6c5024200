// Stand-in for Prism (not served here): IModuleManager and ModuleManager, which create modules from the catalog and initialize them.
using System.Reflection;
using Prism.Ioc;

namespace Prism.Modularity
{
    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(IModuleInfo moduleInfo, Exception error) { ModuleInfo = moduleInfo; Error = error; }
        public IModuleInfo ModuleInfo { get; }
        public Exception Error { get; }
        public bool IsErrorHandled { get; set; }
    }

    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
        public ModuleDownloadProgressChangedEventArgs(IModuleInfo moduleInfo, long bytesReceived, long totalBytesToReceive)
        {
            ModuleInfo = moduleInfo; BytesReceived = bytesReceived; TotalBytesToReceive = totalBytesToReceive;
        }
        public IModuleInfo ModuleInfo { get; }
        public long BytesReceived { get; }
        public long TotalBytesToReceive { get; }
    }

    public interface IModuleManager
    {
        IEnumerable<IModuleInfo> Modules { get; }
        void Run();
        void LoadModule(string moduleName);
        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;
        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog _catalog;
        private readonly IContainerExtension _container;

        public ModuleManager(IModuleCatalog moduleCatalog, IContainerExtension containerExtension)
        {
            _catalog = moduleCatalog;
            _container = containerExtension;
        }

        // Modules are all local here, so no download progress is ever reported.
        public event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged { add { } remove { } }
        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        public IEnumerable<IModuleInfo> Modules
        {
            get { _catalog.Initialize(); return _catalog.Modules; }
        }

        public void Run()
        {
            foreach (var module in Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable && m.State == ModuleState.NotStarted).ToList())
                Load(module);
        }

        public void LoadModule(string moduleName)
        {
            var module = Modules.FirstOrDefault(m => m.ModuleName == moduleName)
                ?? throw new InvalidOperationException($"Module {moduleName} was not found in the catalog.");
            if (module.State == ModuleState.NotStarted) Load(module);
        }

        private void Load(IModuleInfo info)
        {
            Exception error = null;
            try
            {
                info.State = ModuleState.LoadingTypes;
                var type = Type.GetType(info.ModuleType)
                    ?? (info.Ref != null ? Assembly.LoadFrom(info.Ref).GetType(info.ModuleType.Split(',')[0].Trim()) : null)
                    ?? throw new InvalidOperationException($"Module type {info.ModuleType} could not be loaded.");
                info.State = ModuleState.Initializing;
                var module = (IModule)_container.Resolve(type);
                module.RegisterTypes(_container);
                module.OnInitialized(_container);
                info.State = ModuleState.Initialized;
            }
            catch (Exception e)
            {
                error = e;
            }
            var args = new LoadModuleCompletedEventArgs(info, error);
            LoadModuleCompleted?.Invoke(this, args);
            if (error != null && !args.IsErrorHandled)
                throw new InvalidOperationException($"Module {info.ModuleName} failed to initialize: {error.Message}", error);
        }
    }
}
