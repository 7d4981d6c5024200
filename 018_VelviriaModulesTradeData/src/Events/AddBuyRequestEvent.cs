/*
 * Prism event whose subscribers receive a BuyRequestDto when it is published.
 */
using Velviria.Models.Dtos;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddBuyRequestEvent: PubSubEvent<BuyRequestDto>
    {
    }
}
