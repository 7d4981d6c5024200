/*
 * Entity for a named variable that owns its TrVariableValues and is linked to products through
 * ProductVars.
 */
using System.Collections.Generic;
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrVariables : EntityDef
    {
        public string Name { get; set; }
        public ICollection<TrVariableValues> Values { get; set; }
        public ICollection<TrProductVars> ProductVars { get; set; }
    }
}
