/*
 * Prism event whose subscribers receive a SellArticleDto payload when it is published.
 */
using Velviria.Models.Dtos;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddSellArticleEvent : PubSubEvent<SellArticleDto>
    {
    }
}
