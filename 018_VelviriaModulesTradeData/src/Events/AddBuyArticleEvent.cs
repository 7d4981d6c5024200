/*
 * Prism event whose subscribers receive a BuyArticleDto payload when published.
 */
using Velviria.Models.Dtos;
using Prism.Events;

namespace Velviria.Modules.Trade.Data.Events
{
    public class AddBuyArticleEvent: PubSubEvent<BuyArticleDto>
    {
    }
}
