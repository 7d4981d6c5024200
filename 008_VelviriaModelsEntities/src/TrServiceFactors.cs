/*
 * Service factor header: UId, date and time, a customer and FloatGroups group, the MainSaleMali
 * record, the user, a serial, and formal, cash and draft flags, with its article lines,
 * TaxServiceFactors rows and one document reference.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;
public class TrServiceFactors : EntityDef
{
    public int UId { get; set; }
    public DateTime Date { get; set; }
    public TimeSpan Time { get; set; }
    public string Desc { get; set; }
    public int CustomerId { get; set; }
    public FloatItems Customer { get; set; }
    /// <summary>
    /// FloatGroupId is a required int here, whereas TrSellFactors keeps its group id nullable.
    /// </summary>
    public int FloatGroupId { get; set; }
    public FloatGroups FloatGroup { get; set; }
    public bool IsFormal { get; set; }
    public int SaleMaliId { get; set; }
    public MainSaleMali SaleMali { get; set; }
    /// <summary>
    /// IsCash is a nullable bool, so it can stay null when neither true nor false is assigned.
    /// </summary>
    public bool? IsCash { get; set; }
    public int UserId { get; set; }
    public MainUsers User { get; set; }
    public string Serial { get; set; }
    public bool IsDraft { get; set; }
    public ICollection<TrServiceFactorArticles> ServiceFactorArticles { get; set; }
    public ICollection<TrTaxServiceFactors> TaxServiceFactors { get; set; }
    public AccDocReferences DocReference { get; set; }
}
