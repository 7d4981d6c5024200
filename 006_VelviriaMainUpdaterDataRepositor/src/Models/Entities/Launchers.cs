namespace Velviria.Main.Updater.Data.Models.Entities
{
    public class Launchers
    {
        public int Id { get; set; }
        public string Version { get; set; }
        public ICollection<LauncherModules> CompatibleModules { get; set; }
    }
}
