/*
 * One confirmation of a request article: the confirming user, a quantity, a BuyFactorUId number
 * and an IsBuyFactorExist flag.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBuyRequestResults : EntityDef
    {
        public int RequestArticleId { get; set; }
        public TrBuyRequestArticles RequestArticle { get; set; }
        public int ConfirmerId { get; set; }
        public MainUsers Confirmer { get; set; }
        /// <summary>
        /// BuyFactorUId is a plain int with no navigation, so nothing in this entity ties it to a
        /// TrBuyFactors row.
        /// </summary>
        public int BuyFactorUId { get; set; }
        public bool IsBuyFactorExist { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Quantity { get; set; }
    }
}
