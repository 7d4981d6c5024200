/*
 * Lists one service on a surgery with a status and a Price stored as DECIMAL(18,2). Price is its
 * own field, so it can differ from the service's BasePrice.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkSurgeryServices : EntityDef
    {
        public int SurgeryId { get; set; }
        public AkSurgery Surgery { get; set; }

        public int ServiceId { get; set; }

        public AkServices Service { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }


        public SurgeryServiceStatus Status { get; set; }
    }
}
