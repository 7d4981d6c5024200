/*
 * Links one sale return to a marketer and a marketer group; all three ids are non-nullable, so
 * each row names all of them.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrBackOfSellMarketers : EntityDef
    {
        public int BackOfSellId { get; set; }
        public TrBackOfSells BackOfSell { get; set; }

        public int MarketerId { get; set; }
        public TrMarketers Marketer { get; set; }

        public int MarketerGroupId { get; set; }
        public TrMarketerGroups MarketerGroup { get; set; }
    }
}
