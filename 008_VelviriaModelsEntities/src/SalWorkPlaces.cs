/*
 * A named work place and the SalPersonels rows that reference it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class SalWorkPlaces : EntityDef
    {
        public string Name { get; set; }
        public ICollection<SalPersonels> Personels { get; set; }
    }
}
