/*
 * Holds the filters for the breaking report: a required date range plus optional filters on group,
 * item, warehouse, category, product, marketer, region and source.
 */
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velviria.Models.Dtos.Trade
{
    public class BreakingReportRequest
    {
        /// <summary>
        /// FromDate and UntilDate are non-nullable, so an unset range leaves both ends at
        /// DateTime.MinValue.
        /// </summary>
        public DateTime FromDate { get; set; }
        public DateTime UntilDate { get; set; }
        public int? FloatGroupId { get; set; }
        public int? FloatItemId { get; set; }
        public int? WarehouseId { get; set; }
        public int? CatId { get; set; }
        public IEnumerable<int>? CatIds { get; set; }
        public int? ProductId { get; set; }
        public int? MarketerId { get; set; }

        /// <summary>
        /// FactorType is stored in a private field hidden from the debugger's variable view. It
        /// starts as null.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FactorTypes? _factorType = default;
        public FactorTypes? FactorType { get => _factorType; set => _factorType = value; }

        public int? ProvienceId { get; set; }
        public int? CityId { get; set; }
        public SourceTypes? SourceType { get; set; }
    }
}
