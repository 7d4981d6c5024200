/*
 * Holds optional filters for an exchequer search: a date range, a receipt date range, receive,
 * payment and cheque-status kinds, and float group, person and bank ids, each nullable so it can
 * stay unset.
 */
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos.Exchequer;

public class ExFindRequest
{
    public DateTime? FromDate { get; set; }
    public DateTime? UntilDate { get; set; }
    public ReceiveTypes? ReceiveType { get; set; }
    public PaymentTypes? PaymentType { get; set; }
    public ChequeStatuses? ChequeStatus { get; set; }
    public int? FloatGroupId { get; set; }
    public int? PersonId { get; set; }
    public int? BankId { get; set; }
    public DateTime? ReceiptUntilDate { get; set; }
    public DateTime? ReceiptFromDate { get; set; }
}
