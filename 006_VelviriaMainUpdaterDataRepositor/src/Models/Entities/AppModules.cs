namespace Velviria.Main.Updater.Data.Models.Entities
{
    public class AppModules
    {
        public int Id { get; set; }
        // The module's assembly file name without extension, as found in the Modules folder.
        public string Name { get; set; }
        public ICollection<ModuleVersions> Versions { get; set; }
    }
}
