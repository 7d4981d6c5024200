using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkTurnServices : EntityDef
    {
        public int TurnId { get; set; }
        public AkTurns Turn { get; set; }
        public int ServiceId { get; set; }
        public AkServices Service { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        public SurgeryServiceStatus Status { get; set; }
    }
}
