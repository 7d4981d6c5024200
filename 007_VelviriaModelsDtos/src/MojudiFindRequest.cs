/*
 * Filters stock queries by product, warehouse, date range, category, float item, transaction type,
 * factor flag and lists of product or category ids. Each filter is nullable, and null marks it as
 * not given.
 */
using System;
using System.Collections.Generic;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Dtos
{
    public class MojudiFindRequest
    {
        public int? ProductId { get; set; }
        public int? WarehouseId { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? UntilDate { get; set; }
        public int? CatId { get; set; } = null;
        public int? FloatItemId { get; set; } = null;
        public TransactionTypes? TransactionType { get; set; } = null;
        /// <summary>
        /// Products and categories each have both a single-id filter and a list filter.
        /// </summary>
        public List<int> ProductIds { get; set; } = null;
        public List<int> CatIds { get; set; } = null;
        public bool? IsFactorIndex { get; set; } = null;
        public List<List<int>> Variables { get; set; } = null;
    }
}
