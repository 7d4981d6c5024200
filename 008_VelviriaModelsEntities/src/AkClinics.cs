/*
 * Describes a clinic with a UId, name, an InitialPrice stored as DECIMAL(18,2) and a WorkingDays
 * value, plus the holidays and surgeries that refer to it.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkClinics : EntityDef
    {
        public int UId { get; set; }
        public string Name { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal InitialPrice { get; set; }
        public WorkingDays WorkingDays { get; set; }

        public ICollection<AkHolidays> Holidays { get; set; }

        public ICollection<AkSurgery> Surgeries { get; set; }
    }
}
