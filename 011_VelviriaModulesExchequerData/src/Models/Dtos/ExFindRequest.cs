/*
 * Extends FindRequest with optional exchequer search criteria covering dates, numbers, receive and
 * payment types, cheque status, party, group, bank, user, account and description text. Every
 * added member is nullable, so a caller can leave any of them unset.
 */
using Velviria.Models.Dtos;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class ExFindRequest : FindRequest
    {
        public DateTime? FromDate { get; set; }
        public DateTime? UntilDate { get; set; }
        public int? FromNum { get; set; }
        public int? UntilNum { get; set; }
        public ReceiveTypes? ReceiveType { get; set; }
        public PaymentTypes? PaymentType { get; set; }
        public ChequeStatuses? ChequeStatus { get; set; }
        public int? FloatGroupId { get; set; }
        public int? PersonId { get; set; }
        public int? BankId { get; set; }
        public DateTime? ReceiptUntilDate { get; set; }
        /// <summary>
        /// ReceiptFromDate and ReceiptUntilDate form a pair separate from FromDate and UntilDate.
        /// </summary>
        public DateTime? ReceiptFromDate { get; set; }
        public int? UserId { get; set; }
        public string? ChequeNumber { get; set; }
        public int? AccountId { get; set; }
        public string? TxDesc { get; set; }
        public string? ArticleDesc { get; set; }
        public bool? IsFilterByReceiptDate { get; set; }
        public bool? IsFPCheques { get; set; }
    }
}
