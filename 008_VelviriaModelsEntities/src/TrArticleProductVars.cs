/*
 * Attaches one TrVariableValues entry to an article line.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrArticleProductVars : EntityDef
    {
        /// <summary>
        /// The four article ids are nullable ints, so a row may link to a buy article, a sell
        /// article, a warehouse factor article or a transfer article. Only ValueId is always
        /// present.
        /// </summary>
        public int? BuyArticleId { get; set; }
        public TrBuyFactorArticles BuyArticle { get; set; }

        public int? SellArticleId { get; set; }
        public TrSellFactorArticles SellArticle { get; set; }

        public int? WarehouseFactorId { get; set; }
        public TrWarehouseFactorArticles WarehouseFactor { get; set; }

        public int? WarehouseTransferArticleId { get; set; }
        public TrWarehouseTransferArticles WarehouseTransferArticle { get; set; }
        public int ValueId { get; set; }
        public TrVariableValues Value { get; set; }
    }
}
