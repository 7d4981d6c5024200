/*
 * Attaches a document, given by DocUrl and Desc, to a patient and records a user with it. The
 * patient and user keys are both required.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkPatientAttachments : EntityDef
    {
        public int PatientId { get; set; }
        public AkPatients Patient { get; set; }
        public string Desc { get; set; }
        public string DocUrl { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }

    }
}
