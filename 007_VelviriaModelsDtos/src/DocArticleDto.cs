/*
 * Wraps one accounting document article for display. It splits the article's single Amount into a
 * Bed or Bes column by ArticleNature, takes the first person, cost-center and project names from
 * its float links, and builds labels from the parent document. Most members read straight through
 * Article, so Article must be set before any computed property is read. The Remain fields are
 * plain settable values that the caller fills in.
 */
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Enums.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class DocArticleDto
    {
        public AccDocArticles Article { get; set; }
        /// <summary>
        /// At most one of BedAmount and BesAmount carries the amount. A Debtor article of 500 gives
        /// BedAmount 500 and BesAmount 0, and a Creditor one gives the reverse; any other Type
        /// gives 0 in both.
        /// </summary>
        public decimal BedAmount => Article.Type == ArticleNature.Debtor
            ? Article.Amount
            : 0;

        public decimal BesAmount => Article.Type == ArticleNature.Creditor
            ? Article.Amount
            : 0;

        public decimal RemainBedAmount { get; set; }
        public decimal RemainBesAmount { get; set; }
        public string PersianDocDate => Article.Doc?.DocDate.ConvertMiladiToShamsi() ?? string.Empty;
        /// <summary>
        /// Picks the first float link whose item has type Person. The result is null when
        /// FloatDocArticles is null or no link matches. CostCenter and Project follow the same
        /// pattern with their own float types.
        /// </summary>
        public string Person => Article.FloatDocArticles?.FirstOrDefault(a => a.FloatItem != null &&  a.FloatItem.FloatType == FloatTypes.Person)?.FloatItem?.Name;
        public string CostCenter => Article.FloatDocArticles?.FirstOrDefault(a => a.FloatItem != null && a.FloatItem.FloatType == FloatTypes.CostCenter)?.FloatItem?.Name;
        public string Project => Article.FloatDocArticles?.FirstOrDefault(a => a.FloatItem != null && a.FloatItem.FloatType == FloatTypes.Project)?.FloatItem?.Name;
        public string Remain { get; set; }
        public decimal RemainAmount { get; set; }
        public string DocType => GetDocCat(Article.Doc.Cat);
        /// <summary>
        /// A General document adds nothing before the separator, so its article reads " - "
        /// followed by the article's own Desc; other categories put the document's Desc first.
        /// </summary>
        public string DocArticleDesc => GetIntroDesc(Article?.Doc) + " - " + Article?.Desc;
        public AccDocs Doc => Article?.Doc;

        private string GetIntroDesc(AccDocs doc)
        {
            if (doc == null || doc.Cat == DocCats.General)
                return string.Empty;
            return doc.Desc;
        }
        /// <summary>
        /// Maps each listed DocCats value to a fixed Persian label; any value not listed falls to
        /// the default label.
        /// </summary>
        private string GetDocCat(DocCats cat)
        {
            switch (cat)
            {
                case DocCats.Final:
                    return "اختتامیه";
                case DocCats.General:
                    return "مرکب";
                case DocCats.Initial:
                    return "افتتاحیه";
                case DocCats.LossAndProfit:
                    return "اختتامیه سود و زیان";
                case DocCats.PurchaseResult:
                    return "برگشت از خرید";
                case DocCats.Purchase:
                    return "خرید";
                case DocCats.SellResult:
                    return "برگشت از فروش";
                case DocCats.Producing:
                    return "تولید";
                case DocCats.Sell:
                    return "فروش";
                case DocCats.Warehouse:
                    return "حواله انبار";
                case DocCats.Receipt:
                    return "دریافت";
                case DocCats.CheckTransfer:
                    return "انتقال چک";
                case DocCats.Payment:
                    return "پرداخت";
                case DocCats.Services:
                    return "خدمات";
                case DocCats.Charges:
                    return "شارژ";
                default:
                    return "منقول از قبل";
            }
        }
    }
}
