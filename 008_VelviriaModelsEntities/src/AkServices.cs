/*
 * Describes a service with a UId, name, a required section, a BasePrice and an IsSequential flag.
 * Its collections reach the doctor capacities, doctor services, turns, surgery services,
 * components and skin turn consumes that refer to it.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkServices : EntityDef
    {
        public int UId { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// SectionId is non-nullable, so every service belongs to exactly one section.
        /// </summary>
        public int SectionId { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public AkServiceSections Section { get; set; }

        public decimal BasePrice { get; set; }

        public bool IsSequential { get; set; }

        public ICollection<AkDoctorCapacity> DoctorCapacities { get; set; }

        public ICollection<AkDoctorServices> DoctorServices { get; set; }

        public ICollection<AkTurns> Turns { get; set; }

        public ICollection<AkSurgeryServices> SurgeryServices { get; set; }

        public ICollection<AkServiceComponents> ServiceComponents { get; set; }
        public ICollection<AkSkinTurnConsumes> SkinTurnConsumes { get; set; }

    }
}
