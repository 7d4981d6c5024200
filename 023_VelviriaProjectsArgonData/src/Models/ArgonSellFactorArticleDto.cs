/*
 * Pairs a sell-factor article with its row number and exposes the seller's name.
 */
using Velviria.Models.Entities;

namespace Velviria.Projects.Argon.Data.Models
{
    public class ArgonSellFactorArticleDto
    {
        public ArgonSellFactorArticleDto(TrSellFactorArticles article, int row)
        {
            Article = article;
            Row = row;
        }

        public TrSellFactorArticles Article { get; set; }

        public int Row { get; set; }

        /// <summary>
        /// Each read goes through ArgArticleSeller and its Person, so both must be loaded on
        /// Article first.
        /// </summary>
        public string Seller
        {
            get { return Article.ArgArticleSeller.Person.Name; }
        }
    }
}
