using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class ElUndoneService : EntityDef
{
    public int ArticleId { get; set; }
    public ElServiceArticles Article { get; set; }
    public string Description { get; set; }
}
