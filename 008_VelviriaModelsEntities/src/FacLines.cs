using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// A production line that runs productions.
    /// </summary>
    public class FacLines : EntityDef
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public ICollection<FacProductions> Productions { get; set; }
    }
}
