using Prism.Events;
using Velviria.Models.Entities;

namespace Velviria.Main.Launcher.Events
{
    // The fiscal year chosen as active (SaleMaliDView); the shell shows it in its status line.
    public class SaleMaliEvent : PubSubEvent<MainSaleMali> { }
}
