/*
 * Carries optional filter and paging values for finding sell factors. Each scalar filter is
 * nullable, so an unset value can be told apart from zero or false. Nothing here checks that From
 * values are at most their Until values or that Skip and Take are non-negative.
 */
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velviria.Models.Dtos
{
    public class SellFactorFindRequest
    {
        public bool? HasDoc { get; set; }
        public bool? IsTemp { get; set; }
        public DateTime? Date { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public int? PersonId { get; set; }
        public int? FloatGroupId { get; set; }
        public int? WarehouseId { get; set; }
        public int? ProductId { get; set; }
        public int? FromUId { get; set; }
        public int? UntilUId { get; set; }
        public int? FromFormalUId { get; set; }
        public int? UntilFormalUId { get; set; }
        public int? UserId { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? UntilDate { get; set; }
        public FactorTypes? FactorType { get; set; }
        public FactorReasons? FactorReason { get; set; }
        public decimal? FromFinalPrice { get; set; }
        public decimal? UntilFinalPrice { get; set; }
        public int? MarketerId { get; set; }
        public ProductionReasons? ProductionReason { get; set; }
        public SellFactorStatuses? Status { get; set; }
        /// <summary>
        /// OnlyExpired is stored in a private field that is hidden from the debugger's variable
        /// view. It starts as null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _onlyExpired = default;
        public bool? OnlyExpired { get => _onlyExpired; set => _onlyExpired = value; }
        public SellFactorOuterTypes? OuterType { get; set; }
        public int? CashNum { get; set; }
        public SourceTypes? SourceType { get; set; }
        /// <summary>
        /// This starts as null despite its non-nullable type, so a reader must check it before
        /// enumerating. The same holds for WarehouseIds.
        /// </summary>
        public IEnumerable<int> FloatGroups { get; set; } = null!;
        public bool? HasTaxFactor { get; set; }
        public IEnumerable<int> WarehouseIds { get; set; } = null!;
        public bool? IsDraft { get; set; }
    }
}
