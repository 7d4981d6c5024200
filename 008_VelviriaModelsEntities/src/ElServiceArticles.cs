using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities;

public class ElServiceArticles : EntityDef
{
    public int ServiceId { get; set; }
    public ElService Service { get; set; }
    public int CustomerId { get; set; }
    public FloatPersons Customer { get; set; }
    public string Description { get; set; }
    [Column(TypeName = "DECIMAL(18,2)")]
    public decimal Price { get; set; }
    public bool IsDone { get; set; }
    public int? SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
    public ElUndoneService Undone { get; set; }
    public ICollection<ElServiceArticleDevices> ArticleDevices { get; set; }
    public ICollection<ElServiceArticleProducts> ArticleProducts { get; set; }
}
