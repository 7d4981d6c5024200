/*
 * Holds the price of one product under one TrPriceTypes entry, stored with two decimal places,
 * together with a PriceSides value.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class TrProductPrices : EntityDef
{
    public int PriceTypeId { get; set; }
    public TrPriceTypes PriceType { get; set; }
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
    public PriceSides PriceSide { get; set; }
}
