/*
 * Describes one task tied to a surgery. It stores the TaskType, Price as DECIMAL(18,2), status,
 * checkout and receive types, and the user stored as Counter. PaymentDate, DepositDate and
 * CardNumber are optional. SurgeryCounterItem is a single navigation to the counter item that
 * refers to this task through its PreSurgeryTaskId.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AkPreSurgeryTasks : EntityDef
    {
        public int SurgeryId { get; set; }
        public AkSurgery Surgery { get; set; }
        public PreSurgeryTaskTypes TaskType { get; set; }
        public DateTime? PaymentDate { get; set; }    
        public int CounterId { get; set; }
        public MainUsers Counter { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        public PreSurgeryTaskStatuses Status { get; set; }
        public CheckoutTypes CheckoutType { get; set; }
        public SurgeryReceiveTypes ReceiveType { get; set; }
        public TimeSpan? DepositDate { get; set; }
        public string? CardNumber { get; set; }

        public AkSurgeryCounterItems SurgeryCounterItem { get; set; }
    }
}
