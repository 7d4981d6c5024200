using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// The seller of one sell-factor line (Argon trades), one row per line at most.
    /// </summary>
    public class ArgArticleSellers : EntityDef
    {
        public int ArticleId { get; set; }
        public TrSellFactorArticles Article { get; set; }
        public int PersonId { get; set; }
        public FloatItems Person { get; set; }
    }
}
