/*
 * Links one accounting document article to one float item and one float group. All three keys are
 * required integers, so each row names all three.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatDocArticles : EntityDef
    {
        public int DocArticleId { get; set; }
        public AccDocArticles DocArticle { get; set; }
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
    }
}
