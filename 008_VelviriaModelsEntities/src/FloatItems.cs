/*
 * Defines a float item with a type, a name, and buy and sell discount percents. An item can carry
 * one Person, CostCenter, Marketer or Project detail row, and each of those holds the item's key
 * in FloatItemId. Group membership goes through FloatItemGroups rows, and the other collections
 * list rows elsewhere that refer to the item.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class FloatItems : EntityDef
    {
        public FloatTypes FloatType { get; set; }
        public string Name { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SellFactorDiscountPercent { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal BuyFactorDiscountPercent { get; set; }
        public virtual ICollection<FloatItemGroups> ItemGroups { get; set; }
        public FloatPersons Person { get; set; }
        public FloatCostCenters CostCenter { get; set; }
        public FloatMarketers Marketer { get; set; }
        public FloatProjects Project { get; set; }
        public virtual ICollection<FloatDocArticles> FloatDocArticles { get; set; }
        public ICollection<TrDiscountItems> DiscountItems { get; set; }
        public ICollection<TrBuyRequests> BuyRequests { get; set; }
        public ICollection<FloatChequeArticles> FloatChequeArticles { get; set; }
        public ICollection<ExPaymentArticles> PaymentArticles { get; set; }
        public ICollection<TrFloatMarketers> FloatMarketers { get; set; }
        public ICollection<SalPersonels> Personels { get; set; }
        /// <summary>
        /// PersonName is built on each read from Person's UId and Name, for example "12 -
        /// Supplies". With Person null or not loaded it reads " - Supplies". It has no setter and
        /// is not stored.
        /// </summary>
        [NotMapped]
        public string PersonName { get => $"{Person?.UId} - {Name}"; }
    }
}
