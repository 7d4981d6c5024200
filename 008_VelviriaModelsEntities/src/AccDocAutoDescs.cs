/*
 * Stores a description text tied to one DocSections value.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class AccDocAutoDescs : EntityDef
    {
        
        public string Desc { get; set; }

        public DocSections DocSection { get; set; }
    }
}
