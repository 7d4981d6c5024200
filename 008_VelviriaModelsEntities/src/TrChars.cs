/*
 * A named characteristic and the TrProductChars rows that use it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class TrChars : EntityDef
    {
        public string Name { get; set; }
        public ICollection<TrProductChars> ProductChars { get; set; }
    }
}
