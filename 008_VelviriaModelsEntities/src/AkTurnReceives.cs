/*
 * Records an Amount received on a turn, stored as DECIMAL(18,2), with a date, checkout type, a
 * ReceiveReasons reason, a user and a Desc. DepositDate and CardNumber are optional. Its fields
 * follow AkSurgeryReceives, with Reason and Desc in place of ReceiveType.
 */
using Velviria.Models.Enums.Entities;
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkTurnReceives : EntityDef
    {
        public int TurnId { get; set; }

        public AkTurns Turn { get; set; }

        public CheckoutTypes CheckoutType { get; set; }

        public DateTime Date { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Amount { get; set; }

        public ReceiveReasons Reason { get; set; }

        public int UserId { get; set; }

        public MainUsers User { get; set; }

        public string Desc { get; set; }

        public DateTime? DepositDate { get; set; }
        public string? CardNumber { get; set; }
    }
}
