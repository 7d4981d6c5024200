using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class ExPaymentArticles : EntityDef
    {
        public int PaymentId { get; set; }
        public ExPayments Payment { get; set; }
        public PaymentTypes PaymentType { get; set; }
        public PaymentReasons Reason { get; set; }
        public int ReasonUId { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        public string Desc { get; set; }
        public string PeygiriNum { get; set; }

        public int FromAccountId { get; set; }
        public AccAccounts FromAccount { get; set; }
        public int ToAccountId { get; set; }
        public AccAccounts ToAccount { get; set; }
        public int? FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int? PersonId { get; set; }
        public FloatItems Person { get; set; }
        public int? BankId { get; set; }
        public ExBanks Bank { get; set; }
        /// <summary>
        /// Cheque issued by this article (unique when set).
        /// </summary>
        public int? ChequeId { get; set; }
        public ExCheques Cheque { get; set; }
        /// <summary>
        /// A received cheque spent in this payment.
        /// </summary>
        public int? ReceivedChequeId { get; set; }
        public ExCheques ReceivedCheque { get; set; }
    }
}
