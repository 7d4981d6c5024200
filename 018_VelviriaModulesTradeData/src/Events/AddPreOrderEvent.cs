/*
 * Prism event whose subscribers receive a PreOrderDto payload when it is published.
 */
using Velviria.Models.Dtos;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddPreOrderEvent: PubSubEvent<PreOrderDto>
    {
    }
}
