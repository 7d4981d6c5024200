using Prism.Events;
using Velviria.Models.Entities;

namespace Velviria.Modules.Exchequer.Events
{
    // A receipt line made in the add-receipt dialog, handed to the open receipt screen or the
    // opening-cheques list.
    public class ReceiveEvent : PubSubEvent<ExReceiveArticles> { }
}
