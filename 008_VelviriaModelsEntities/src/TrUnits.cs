/*
 * Entity for a unit arranged as a tree: a unit may point to a parent through ParentUnitId and
 * lists its own Children. It also carries a conversion ratio, decimal digits and a tax code, and
 * holds inverse collections of products and of document articles that reference it.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class TrUnits : EntityDef
    {
        public string Name { get; set; }

        public TrUnits ParentUnit { get; set; }
        /// <summary>
        /// Nullable, so a unit may have no parent. IsRoot is a separate flag and is not derived
        /// from this value.
        /// </summary>
        public int? ParentUnitId { get; set; }

        /// <summary>
        /// DECIMAL(18,5) keeps five fractional digits, so a ratio of 0.333333 is stored as 0.33333.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal ConvertRatio { get; set; }

        public bool IsRoot { get; set; } = false;
        public int DecimalDigits { get; set; }
        public bool IsDefault { get; set; } = false;
        public string TaxCode { get; set; }

        public ICollection<TrUnits> Children { get; set; }
        public ICollection<TrProducts> Products { get; set; }
        public ICollection<TrBuyFactorArticles> BuyFactorArticles { get; set; }
        public ICollection<TrBuyRequestArticles> BuyRequestArticles { get; set; }
        public ICollection<TrWarehouseFactorArticles> WarehouseFactorArticles { get; set; }
        /// <summary>
        /// Article types appear in two collections because such articles reference a unit twice;
        /// TrWarehouseFactorArticles, for example, has both Unit and UserUnit.
        /// </summary>
        public ICollection<TrSellFactorArticles> SellFactorArticleUserUnits { get; set; }
        public ICollection<TrBuyFactorArticles> BuyFactorArticleUserUnits { get; set; }
        public ICollection<TrBuyRequestArticles> BuyReqFactorArticleUserUnits { get; set; }
        public ICollection<TrPreOrderArticles> PreOrderFactorArticleUserUnits { get; set; }
        public ICollection<TrWarehouseFactorArticles> WarehouseFactorArticleUserUnits { get; set; }
        public ICollection<TrWarehouseTransferArticles> TransferFactorArticleUserUnits { get; set; }
        public ICollection<TrBackOfBuysArticles> BackOfBuysArticleUserUnits { get; set; }

    }
}
