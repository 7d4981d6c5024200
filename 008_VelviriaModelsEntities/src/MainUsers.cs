/*
 * A user account with a name, a password number, disabled, cashier, super admin and
 * IsJustBreakingReport flags, and an optional role. The collections list the documents, factors,
 * requests, productions, transfers, returns, receives and cheque status rows recorded against the
 * user. UserCashierSettings holds one settings row or none.
 */
using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class MainUsers:EntityDef
    {
        public string Name { get; set; }
        public int Password { get; set; }
        public bool IsDisabled { get; set; }
        /// <summary>
        /// DefaultValue is descriptive metadata and does not initialize the property, so a new
        /// instance still has RoleId null.
        /// </summary>
        [DefaultValue(0)]
        public int? RoleId { get; set; }
        public MainRoles Role { get; set; }
        public bool IsCashier { get; set; }
        public bool IsSuperAdmin { get; set; }
        public bool IsJustBreakingReport { get; set; }
        public virtual ICollection<AccDocs> Docs { get; set; }
        public virtual ICollection<AccDocArticles> DocArticles { get; set; }
        public ICollection<TrBuyFactors> BuyFactors { get; set; }
        public ICollection<TrBuyRequestResults> BuyRequestConfirms { get; set; }
        public ICollection<TrBuyRequests> BuyRequests { get; set; }
        public ICollection<PrProduction> Productions { get; set; }
        public TrUserCashierSettings UserCashierSettings { get; set; }
        public ICollection<TrWarehouseTransfers> WarehouseTransfers { get; set; }
        public ICollection<TrBackOfBuys> BackOfBuys { get; set; }
        public ICollection<TrBackOfSells> BackOfSells { get; set; }
        public ICollection<ExReceives> Receives { get; set; }
        public ICollection<ExChequeStatuses> ChequeStatuses { get; set; }
    }
}
