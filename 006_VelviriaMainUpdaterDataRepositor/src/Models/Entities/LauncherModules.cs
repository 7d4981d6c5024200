namespace Velviria.Main.Updater.Data.Models.Entities
{
    // A module a launcher version works with.
    public class LauncherModules
    {
        public int Id { get; set; }
        public int LauncherId { get; set; }
        public Launchers Launcher { get; set; }
        public int ModuleId { get; set; }
        public AppModules Module { get; set; }
    }
}
