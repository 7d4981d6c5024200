/*
 * Holds the inputs for an average-price lookup: product ids, an optional end date, an optional
 * warehouse and variable values.
 */
using System;
using System.Collections.Generic;

namespace Velviria.Models.Dtos
{
    public class AvgPriceRequest
    {
        public IEnumerable<int> ProductIds { get; set; }
        public DateTime? EndDate { get; set; }
        public int? WarehouseId { get; set; }
        public List<int> VariableValues { get; set; }
    }
}
