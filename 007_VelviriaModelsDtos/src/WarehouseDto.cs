/*
 * Pairs a warehouse with an amount and an optional unit. No value is derived here.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class WarehouseDto
    {
        public TrWarehouses Warehouse { get; set; } = null!;
        public decimal Amount { get; set; }
        public TrUnits? Unit { get; set; }
    }
}
