using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatItemGroups : EntityDef
    {
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
    }
}
