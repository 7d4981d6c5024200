// Stand-in for Prism (not served here): module catalog types (ModuleInfo, ModuleCatalog, DirectoryModuleCatalog).
using System.IO;
using System.Reflection;

namespace Prism.Modularity
{
    public enum InitializationMode { WhenAvailable, OnDemand }

    public enum ModuleState { NotStarted, LoadingTypes, ReadyForInitialization, Initializing, Initialized }

    public interface IModuleInfo
    {
        string ModuleName { get; set; }
        string ModuleType { get; set; }
        InitializationMode InitializationMode { get; set; }
        ModuleState State { get; set; }
        string Ref { get; set; }
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo() { }
        public ModuleInfo(string name, string type) { ModuleName = name; ModuleType = type; }

        public string ModuleName { get; set; }
        public string ModuleType { get; set; }
        public InitializationMode InitializationMode { get; set; }
        public ModuleState State { get; set; }
        public string Ref { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }
        void Initialize();
        IModuleCatalog AddModule(IModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private bool _loaded;

        protected List<IModuleInfo> Items { get; } = new();

        public IEnumerable<IModuleInfo> Modules => Items;

        public virtual void Initialize()
        {
            if (_loaded) return;
            _loaded = true;
            InnerLoad();
        }

        protected virtual void InnerLoad() { }

        public virtual IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            Items.Add(moduleInfo);
            return this;
        }
    }

    // Finds the IModule classes in the *.dll files of ModulePath; [Module] gives the name and OnDemand.
    public class DirectoryModuleCatalog : ModuleCatalog
    {
        public string ModulePath { get; set; }

        protected override void InnerLoad()
        {
            if (string.IsNullOrEmpty(ModulePath)) throw new InvalidOperationException("ModulePath cannot be empty.");
            var directory = Path.GetFullPath(ModulePath);
            if (!Directory.Exists(directory)) throw new InvalidOperationException($"Directory {directory} could not be found.");

            foreach (var file in Directory.GetFiles(directory, "*.dll"))
            {
                Type[] types;
                try
                {
                    var name = AssemblyName.GetAssemblyName(file).Name;
                    var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && a.GetName().Name == name)
                                   ?? Assembly.LoadFrom(file);
                    types = assembly.GetExportedTypes();
                }
                catch (Exception e) when (e is BadImageFormatException or FileLoadException or FileNotFoundException or ReflectionTypeLoadException)
                {
                    continue;
                }

                foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && typeof(IModule).IsAssignableFrom(t)))
                {
                    var attribute = type.GetCustomAttribute<ModuleAttribute>();
                    AddModule(new ModuleInfo(attribute?.ModuleName ?? type.Name, type.AssemblyQualifiedName)
                    {
                        InitializationMode = attribute?.OnDemand == true ? InitializationMode.OnDemand : InitializationMode.WhenAvailable,
                        Ref = file,
                    });
                }
            }
        }
    }
}
