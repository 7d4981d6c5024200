/*
 * Ties one FloatPersons row to a Meter amount with two decimal places, a UnitNo string, a tenant
 * name and phone, and a SendMessageToTenant flag.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class CaldalinPersons : EntityDef
    {
        public int PersonId { get; set; }
        public FloatPersons Person { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Meter { get; set; }

        public string UnitNo { get; set; }

        public string TenantName { get; set; }

        public string TenantPhone { get; set; }

        public bool SendMessageToTenant { get; set; }
    }
}
