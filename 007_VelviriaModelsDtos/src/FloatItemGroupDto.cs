/*
 * Pairs a float item with its group and builds a "name - group name" label. A null group leaves
 * the label ending in " - ".
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class FloatItemGroupDto
    {
        public FloatItems FloatItem { get; set; }
        public FloatGroups FloatGroup { get; set; }

        public string FloatNameWithGroup => FloatItem.Name + " - " + FloatGroup?.Name;
    }
}
