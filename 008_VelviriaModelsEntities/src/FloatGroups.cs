/*
 * Defines a named group of float items with a float type, a corporate type, buy and sell discount
 * percents and an optional price type. Items join the group through FloatItemGroups rows, accounts
 * through FloatGroupAccounts, and roles through FloatGroupRoles. The remaining collections list
 * the document, cheque, payment, discount, marketer and personnel rows that refer to the group.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class FloatGroups : EntityDef
    {
        public FloatTypes FloatType { get; set; }
        public string Name { get; set; }
        public CorporateTypes CorporateType { get; set; }
        /// <summary>
        /// Both discount percents keep two decimals, so 7.5 is stored as 7.50.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal SellFactorDiscountPercent { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal BuyFactorDiscountPercent { get; set; }
        /// <summary>
        /// PriceTypeId is nullable, so a group may have no price type.
        /// </summary>
        public int? PriceTypeId { get; set; }
        public TrPriceTypes PriceType { get; set; }
        public virtual ICollection<FloatGroupAccounts> GroupAccounts { get; set; }
        public virtual ICollection<FloatItemGroups> ItemGroups { get; set; }
        public virtual ICollection<FloatDocArticles> FloatDocArticles { get; set; }
        public ICollection<TrDiscountItems> DiscountItems { get; set; }
        public ICollection<FloatChequeArticles> FloatChequeArticles { get; set; }
        public ICollection<TrMarketerGroupPersonGroups> MarketerGroupPersonGroups { get; set; }
        public ICollection<ExPaymentArticles> PaymentArticles { get; set; }
        /// <summary>
        /// AvailableForAllRoles below starts as true on every new instance and stays that way until
        /// it is set otherwise.
        /// </summary>
        public ICollection<FloatGroupRoles> FloatGroupRoles { get; set; }
        public ICollection<SalPersonels> Personels { get; set; }
        /// <summary>
        /// هر نقشی به اطلاعات دسترسی دارد تفصیلی شامل این گروه دسترسی یابد؟
        /// </summary>
        public bool AvailableForAllRoles { get; set; } = true;
    }
}
