/*
 * Tracks one tax send for a sell factor by a user: send date and optional status date, status text
 * and message, reference, UId and confirmation ids, errors, success and cancelled flags, and a
 * TaxFactorStatuses value.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;
public class TrTaxFactors : EntityDef
{
    public int Row { get; set; }
    public int SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public int UserId { get; set; }
    public MainUsers User { get; set; }
    public DateTime SendDate { get; set; }
    public DateTime? StatusDate { get; set; }
    public string TaxStatus { get; set; }
    public string TaxMessage { get; set; }
    public string ReferenceId { get; set; }
    /// <summary>
    /// UId is a string here, unlike the integer UId fields of the factor classes.
    /// </summary>
    public string UId { get; set; }
    public string ConfirmationReferenceId { get; set; }
    public string Errors { get; set; }
    public bool IsSuccess { get; set; }
    public string TaxId { get; set; }
    public TaxFactorStatuses TaxFactorStatus { get; set; }
    public bool IsCancelled { get; set; }
}
