/*
 * Describes an account that sits in a tree. It gets a Children collection of its own type from
 * CatDef and links upward through the nullable ParentId and Parent pair. The remaining collections
 * are navigation links from document articles, float groups, receive and payment articles,
 * AccTankhah rows, costs and warehouses that refer to the account.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class AccAccounts : CatDef<AccAccounts>
    {

        public string Code { get; set; }
        public string Desc { get; set; }

        public AccountTypes Type { get; set; }
        public AccountNatures Nature { get; set; }
        public StatusTypes Status { get; set; }

        /// <summary>
        /// A null ParentId marks an account with no parent.
        /// </summary>
        public int? ParentId { get; set; }
        public AccAccounts Parent { get; set; }


        public virtual ICollection<AccDocArticles> DocArticles { get; set; }

        public virtual ICollection<FloatGroupAccounts> GroupAccounts { get; set; }

        /// <summary>
        /// The From and To pairs let one article refer to two accounts, one for each side.
        /// </summary>
        public ICollection<ExReceiveArticles> FromReceiveArticles { get; set; }
        public ICollection<ExReceiveArticles> ToReceiveArticles { get; set; }

        public ICollection<ExPaymentArticles> FromPaymentArticles { get; set; }
        public ICollection<ExPaymentArticles> ToPaymentArticles { get; set; }


        public ICollection<AccTankhah> TankhahAccounts { get; set; }

        public ICollection<FacFormulaCosts> FormlaCosts { get; set; }
        public ICollection<TrWarehouses> WarehouseAccountId { get; set; }
        public ICollection<FacProductionCosts> FacProductionCosts { get; set; }
    }
}
