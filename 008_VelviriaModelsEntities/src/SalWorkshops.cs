/*
 * A named workshop with an AgreementRow string and the SalPersonels rows that reference it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class SalWorkshops : EntityDef
    {
        public string Name { get; set; }
        public string AgreementRow { get; set; }
        public ICollection<SalPersonels> Personels { get; set; }
    }
}
