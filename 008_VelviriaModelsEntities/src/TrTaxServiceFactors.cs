/*
 * Tracks one tax send for a service factor by a user, with the same date, status, message, id,
 * error and success fields as TrTaxFactors, plus optional EditDate and EditTaxId, but no Row or
 * IsCancelled field.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities;
public class TrTaxServiceFactors : EntityDef
{
    public int ServiceFactorId { get; set; }
    public TrServiceFactors ServiceFactor { get; set; }
    public int UserId { get; set; }
    public MainUsers User { get; set; }
    public DateTime SendDate { get; set; }
    public DateTime? StatusDate { get; set; }
    public string TaxStatus { get; set; }
    public string TaxMessage { get; set; }
    public string RefrenceId { get; set; }
    public string UId { get; set; }
    public string ConfirmationReferenceId { get; set; }
    public string Errors { get; set; }
    public bool IsSuccess { get; set; }
    public string TaxId { get; set; }
    /// <summary>
    /// EditDate is nullable, so it stays null unless assigned, while SendDate is a plain DateTime
    /// that defaults to DateTime.MinValue.
    /// </summary>
    public DateTime? EditDate { get; set; }
    public string EditTaxId { get; set; }
    public TaxFactorStatuses TaxFactorStatus { get; set; }
}
