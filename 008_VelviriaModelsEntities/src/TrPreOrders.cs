/*
 * A pre-order header for one user, one warehouse and one MainSaleMali record, with an optional
 * FloatItems person, its date and expiry, discount, cost and extra amounts, IsDone and IsFormal
 * flags and the TrPreOrderArticles lines it owns.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;
public class TrPreOrders : EntityDef
{
    public int UId { get; set; }
    public int UserId { get; set; }
    public MainUsers User { get; set; }
    public DateTime Date { get; set; }
    public bool IsDone { get; set; }
    public int WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
    /// <summary>
    /// The person link is nullable, so a pre-order can exist with no person, while ExpireDate is a
    /// non-nullable DateTime that stays DateTime.MinValue when never set.
    /// </summary>
    public int? PersonFloatId { get; set; }
    public DateTime ExpireDate { get; set; }
    public FloatItems PersonFloat { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Discount { get; set; }
    public string Desc { get; set; }
    public int SaleMaliId { get; set; }
    public MainSaleMali SaleMali { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Cost { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Extra { get; set; }
    public ICollection<TrPreOrderArticles> PreOrderArticles { get; set; }
    public bool IsFormal { get; set; }
}
