/*
 * Pairs a float group with a checked flag, for selecting groups.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class FloatGroupDto
    {
        public FloatGroups Group { get; set; }
        public bool IsChecked { get; set; }
    }

}
