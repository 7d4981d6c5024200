/*
 * Prism event that carries a BuyArticleDto payload to its subscribers.
 */
using Velviria.Models.Dtos;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddBuyRequestArticleEvent : PubSubEvent<BuyArticleDto>
    {
    }
}
