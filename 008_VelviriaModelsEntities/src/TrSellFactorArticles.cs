/*
 * One line of a sell factor: row number, product, its own warehouse, unit and user unit, quantity,
 * the money amounts (price, tax, Avarez, discount, final and total), a customer discount percent,
 * plus TrArticleProductVars rows, TrBackOfSells rows and one ArgArticleSellers link.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class TrSellFactorArticles : EntityDef
{
    public int Row { get; set; }
    public int SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    /// <summary>
    /// Quantity uses DECIMAL(24,10), ten decimal places, finer than the four kept by the amounts,
    /// so 0.3333333333 units fits while prices move in steps of 0.0001.
    /// </summary>
    [Column(TypeName = "DECIMAL(24,10)")]
    public decimal Quantity { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal Price { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal Tax { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal Avarez { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal Discount { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal FinalPrice { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal TotalPrice { get; set; }
    public int UnitId { get; set; }
    public TrUnits Unit { get; set; }
    public int WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
    public string Desc { get; set; }
    public int UserUnitId { get; set; }
    public TrUnits UserUnit { get; set; }
    /// <summary>
    /// ShowPackage starts false unless assigned.
    /// </summary>
    public bool ShowPackage { get; set; } = false;
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal CustomerDiscountPercent { get; set; }
    public ICollection<TrArticleProductVars> Vars { get; set; }
    public ICollection<TrBackOfSells> BackOfSells { get; set; }
    public ArgArticleSellers ArgArticleSeller { get; set; }
}
