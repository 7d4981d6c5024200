/*
 * One line of a pre-order: a product with its row number, quantity, unit and user unit, the price,
 * tax, Avarez, discount, total and final amounts, a Remain figure and a ShowPackage flag, with
 * confirmations against it kept as TrPreOrderResults rows.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;
public class TrPreOrderArticles : EntityDef
{
    public int PreOrderId { get; set; }
    public TrPreOrders PreOrder { get; set; }
    public int ProductId { get; set; }
    public int Row { get; set; }
    public TrProducts Product { get; set; }
    /// <summary>
    /// Quantity keeps five decimal places while the money columns keep two, so 0.12345 units fits
    /// exactly but a price of 0.125 does not fit its column.
    /// </summary>
    [Column(TypeName = "DECIMAL(18,5)")]
    public decimal Quantity { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Tax { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Avarez { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Discount { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal TotalPrice { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal FinalPrice { get; set; }
    public int UnitId { get; set; }
    public TrUnits Unit { get; set; }
    public string Desc { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Remain { get; set; }
    /// <summary>
    /// UserUnitId is a second, separate link to TrUnits, so one line can carry two different units
    /// next to each other.
    /// </summary>
    public int UserUnitId { get; set; }
    public TrUnits UserUnit { get; set; }
    public bool ShowPackage { get; set; }
    public ICollection<TrPreOrderResults> PreOrderResults { get; set; }
}
