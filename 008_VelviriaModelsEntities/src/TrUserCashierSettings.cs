/*
 * Settings record tied to one required user, since UserId is a non-nullable int. It holds optional
 * links to a warehouse, float items and groups, marketers and many accounts. Every reference
 * except the user has a nullable id, so each can be left unset. The class carries no logic of its
 * own.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrUserCashierSettings : EntityDef
    {
        #region foreign keys
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public int? WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public int? FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public int? FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        /// <summary>
        /// From here, eleven properties target AccAccounts. Because they share one target type,
        /// each id and navigation pair is a distinct relationship to that type.
        /// </summary>
        public int? TankhahCashAccountId { get; set; }
        public AccAccounts TankhahCashAccount { get; set; }
        public int? TankhahCardAccountId { get; set; }
        public AccAccounts TankhahCardAccount { get; set; }
        public int? FirstPosAccountId { get; set; }
        public AccAccounts FirstPosAccount { get; set; }
        public int? SecondPosAccountId { get; set; }
        public AccAccounts SecondPosAccount { get; set; }
        public int? ThirdPosAccountId { get; set; }
        public AccAccounts ThirdPosAccount { get; set; }
        public int? CardToCardSellAccountId { get; set; }
        public AccAccounts CardToCardSellAccount { get; set; }
        public int? CashSellAccountId { get; set; }
        public AccAccounts CashSellAccount { get; set; }
        public int? VitrinAccountId { get; set; }
        public AccAccounts VitrinAccount { get; set; }
        public int? SnappAccountId { get; set; }
        public AccAccounts SnappAccount { get; set; }
        public int? DigiJetAccountId { get; set; }
        public AccAccounts DigiJetAccount { get; set; }
        public int? ShobeAccountId { get; set; }
        public AccAccounts ShobeAccount { get; set; }
        /// <summary>
        /// ShobePerson and ShobeCostCenter use FloatItems, as FloatItem does, and their group
        /// fields use FloatGroups, so three item links and three group links share two entity
        /// types.
        /// </summary>
        public int? ShobePersonId { get; set; }
        public FloatItems ShobePerson { get; set; }
        public int? ShobePersonGroupId { get; set; }
        public FloatGroups ShobePersonGroup { get; set; }
        public int? ShobeCostCenterId { get; set; }
        public FloatItems ShobeCostCenter { get; set; }
        public int? ShobeCostCenterGroupId { get; set; }
        public FloatGroups ShobeCostCenterGroup { get; set; }
        /// <summary>
        /// Marketer and MarketerGroup are independent nullable links; nothing here ties the chosen
        /// marketer to the chosen group.
        /// </summary>
        public int? MarketerId { get; set; }
        public TrMarketers Marketer { get; set; }
        public int? MarketerGroupId { get; set; }
        public TrMarketerGroups MarketerGroup { get; set; }
        #endregion
    }
}
