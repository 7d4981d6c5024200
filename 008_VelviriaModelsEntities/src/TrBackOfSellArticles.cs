/*
 * One returned line of a sale. It points at the original TrSellFactorArticles line rather than at
 * a product, and stores its own quantity and price figures.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBackOfSellArticles : EntityDef
    {
        public int BackOfSellId { get; set; }
        public TrBackOfSells BackOfSell { get; set; }


        public int SellFactorArticleId { get; set; }
        public TrSellFactorArticles SellFactorArticle { get; set; }

        /// <summary>
        /// All seven amounts are DECIMAL(18,2), so a returned quantity keeps two decimal places,
        /// such as 0.75.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Tax { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Avarez { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal FinalPrice { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice { get; set; }
    }
}
