/*
 * Describes a patient: UId, name and last name, phone and mobile, NationalCode, gender, photo URL
 * and description. It also holds nationality fields and a block flag, plus the turns, attachments
 * and surgeries that refer to the patient.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class AkPatients : EntityDef
    {
        public int UId { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }
        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string NationalCode { get; set; }

        public Genders Gender { get; set; }
        public string PhotoUrl { get; set; }

        public string Desc { get; set; }

        /// <summary>
        /// IsIrani and Nationality are separate fields. A new patient has IsIrani false while
        /// Nationality defaults to AkNationalities.Iran, and each keeps its own value until code
        /// sets it.
        /// </summary>
        public bool IsIrani { get; set; }

        public AkNationalities Nationality { get; set; } = AkNationalities.Iran;

        /// <summary>
        /// A new patient is not blocked.
        /// </summary>
        public bool IsBlocked { get; set; } = false;

        public ICollection<AkTurns> Turns { get; set; }

        public ICollection<AkPatientAttachments> Attachments { get; set; }

        public ICollection<AkSurgery> Surgeries { get; set; }
    }
}
