using Prism.Events;
using Velviria.Models.Entities;

namespace Velviria.Core.Events
{
    // A module hands the shell its menu tree.
    public class MenuItemAddedEvent : PubSubEvent<IEnumerable<MainModuleMenus>> { }

    // The shell asks the screen open under this view name to close its tab.
    public class CloseActiveTabEvent : PubSubEvent<string> { }

    // A menu entry naming a window view (its ActionView) was clicked.
    public class MenuItemClicked : PubSubEvent<string> { }

    // A menu entry naming a dashboard window (its ActionView) was clicked; the module owning it opens it.
    public class OpenDashboardRequestEvent : PubSubEvent<string> { }
}
