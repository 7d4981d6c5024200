/*
 * A named, coded role; Personels lists the SalPersonels rows that reference it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class SalRoles : EntityDef
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public ICollection<SalPersonels> Personels { get; set; }
    }
}
