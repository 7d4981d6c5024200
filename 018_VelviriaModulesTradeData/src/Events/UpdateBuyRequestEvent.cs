/*
 * Prism event whose payload is a single int, not a DTO.
 */
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class UpdateBuyRequestEvent : PubSubEvent<int>
    {
    }
}
