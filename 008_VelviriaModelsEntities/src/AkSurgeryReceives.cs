/*
 * Records an Amount received for a surgery, stored as DECIMAL(18,2), on a date by a user. It
 * stores the receive and checkout types. DepositDate and CardNumber are nullable and optional.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkSurgeryReceives : EntityDef
    {
        public int SurgeryId { get; set; }

        public AkSurgery Surgery { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Amount { get; set; }

        public DateTime Date { get; set; }

        public int UserId { get; set; }

        public MainUsers User { get; set; }
        public SurgeryReceiveTypes ReceiveType { get; set; }
        public CheckoutTypes CheckoutType { get; set; }
        public DateTime? DepositDate { get; set; }
        public string? CardNumber { get; set; }
    }
}
