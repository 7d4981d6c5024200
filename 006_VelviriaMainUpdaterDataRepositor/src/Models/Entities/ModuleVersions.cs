namespace Velviria.Main.Updater.Data.Models.Entities
{
    public class ModuleVersions
    {
        public int Id { get; set; }
        public int ModuleId { get; set; }
        public AppModules Module { get; set; }
        public string Version { get; set; }
    }
}
