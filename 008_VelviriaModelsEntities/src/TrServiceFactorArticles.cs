/*
 * One service line of a service factor: row, service, price and quantity, discount, tax and
 * Avarez, an optional date period with nullable start and end, and two read-only amounts computed
 * from the others.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;
public class TrServiceFactorArticles : EntityDef
{
    public int Row { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
    public int ServiceFactorId { get; set; }
    public TrServiceFactors ServiceFactor { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Quantity { get; set; }
    public int ServiceId { get; set; }
    public TrServices Service { get; set; }
    /// <summary>
    /// TotalPrice has no setter and is always Price times Quantity, e.g. 150.00 * 2.00 = 300.00.
    /// </summary>
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal TotalPrice { get => this.Price * this.Quantity; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Discount { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Tax { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Avarez { get; set; }
    /// <summary>
    /// FinalPrice is TotalPrice minus Discount plus Tax and Avarez, e.g. 300 - 20 + 27 + 3 = 310.
    /// </summary>
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal FinalPrice
    {
        get => this.TotalPrice - this.Discount + this.Tax + this.Avarez;
    }
    public string Desc { get; set; }
    public bool HasDatePeriod { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}
