/*
 * Groups services under a named section that has an AkCategories category.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkServiceSections : EntityDef
    {

        public AkCategories Category { get; set; }
        public string Name { get; set; }

        public ICollection<AkServices> Services { get; set; }
    }
}
