/*
 * Filters float queries by an optional group, optional item ids (null when not given) and an
 * optional date range.
 */
using System;
using System.Collections.Generic;

namespace Velviria.Models.Dtos
{
    public class FloatRequest
    {
        public int? FloatGroupId { get; set; }
        public IEnumerable<int> FloatItemIds { get; set; } = null;
        public DateTime? FromDate { get; set; }
        public DateTime? UntilDate { get; set; }
    }
}
