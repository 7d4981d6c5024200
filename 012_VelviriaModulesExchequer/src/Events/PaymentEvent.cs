using Prism.Events;
using Velviria.Models.Entities;

namespace Velviria.Modules.Exchequer.Events
{
    // A payment line made in the add-payment dialog, handed to the open payment screen.
    public class PaymentEvent : PubSubEvent<ExPaymentArticles> { }
}
