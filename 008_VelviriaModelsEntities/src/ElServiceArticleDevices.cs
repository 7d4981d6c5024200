using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class ElServiceArticleDevices : EntityDef
{
    public int ServiceArticleId { get; set; }
    public ElServiceArticles ServiceArticle { get; set; }
    public int DeviceId { get; set; }
    public ElPersonDevice Device { get; set; }
    public string Description { get; set; }
    public int? SellFactorId { get; set; }
    public TrSellFactors SellFactor { get; set; }
}
