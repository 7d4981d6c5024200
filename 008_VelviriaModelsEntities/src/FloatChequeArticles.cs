/*
 * Links one cheque to one float item and one float group, each through a required integer key with
 * its navigation property.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatChequeArticles : EntityDef
    {
        public int ChequeId { get; set; }
        public ExCheques Cheque { get; set; }
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
    }
}
