/*
 * Entity for a warehouse with a name, contact fields, a WarehouseTypes value and an optional
 * AccAccounts link. It also holds inverse collections of the many entities that reference it. By
 * default a new warehouse is of type Main, is not flagged IsMain, and is open to all users.
 */
using System.Collections.Generic;
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class TrWarehouses : EntityDef
    {
        public int UId { get; set; }

        public string Name { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }

        public WarehouseTypes WarehouseType { get; set; } = WarehouseTypes.Main;
        /// <summary>
        /// IsMain is a flag separate from WarehouseType, which starts as Main while IsMain starts
        /// false; nothing here keeps the two in step.
        /// </summary>
        public bool IsMain { get; set; } = false;
        /// <summary>
        /// Defaults to true; the TrWarehouseAccess rows in WarehouseAccesses pair this warehouse
        /// with individual users.
        /// </summary>
        public bool HasAccessForAllUsers { get; set; } = true;

        #region Foreign Keys

        public int? AccountId { get; set; }
        public AccAccounts Account { get; set; }

        public ICollection<TrBuyFactorArticles> BuyFactorArticles { get; set; }
        public ICollection<TrFPMojudi> FPMojudis { get; set; }
        public ICollection<TrBuyRequests> BuyRequests { get; set; }
        public ICollection<TrProductWarehouseMojudi> ProductWarehouseMojudis { get; set; }
        public ICollection<PrProductionArticles> ProductionArticles { get; set; }
        public ICollection<TrUserCashierSettings> UserCashierSettings { get; set; }
        public ICollection<TrWarehouseFactorArticles> WarehouseFactorArticles { get; set; }
        public ICollection<PrProduction> Productions { get; set; }
        /// <summary>
        /// TrWarehouseTransfers appears in two collections because a transfer references a
        /// warehouse twice, once as source and once as destination.
        /// </summary>
        public ICollection<TrWarehouseTransfers> SourceWarehouseTransfers { get; set; }
        public ICollection<TrWarehouseTransfers> DestinationWarehouseTransfers { get; set; }
        public ICollection<TrProductComponents> ProductComponents { get; set; }
        public ICollection<TrCashierChairs> CashierChairs { get; set; }
        public ICollection<TrWarehouseAccess> WarehouseAccesses { get; set; }
        public ICollection<FacFormulaComponents> FormulaComponents { get; set; }
        public ICollection<FacProductionComponents> FacProductionComponents { get; set; }
        /// <summary>
        /// FacProductionComponents likewise appears under two collection names, one for each of its
        /// warehouse references.
        /// </summary>
        public ICollection<FacProductionComponents> FacProductionInProcessComponents { get; set; }


        #endregion Foreign Keys
    }
}
