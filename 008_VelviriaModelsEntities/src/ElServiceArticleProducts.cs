using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class ElServiceArticleProducts : EntityDef
{
    public int ServiceArticleId { get; set; }
    public ElServiceArticles ServiceArticle { get; set; }
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    public int? UnitId { get; set; }
    public TrUnits Unit { get; set; }
    public int WarehouseId { get; set; }
    public TrWarehouses Warehouse { get; set; }
    [Column(TypeName = "DECIMAL(18,4)")]
    public decimal Quantity { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
}
