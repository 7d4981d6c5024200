/*
 * Prism event that carries one TrServiceFactorArticles entity to its subscribers.
 */
using Velviria.Models.Entities;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddServiceEvent:PubSubEvent<TrServiceFactorArticles>
    {
    }
}
