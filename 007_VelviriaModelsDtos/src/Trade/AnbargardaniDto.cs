/*
 * Shapes one report entry per warehouse record, with date and user as preformatted strings and a
 * list of per-product lines.
 */
using System.Collections.Generic;

namespace Velviria.Models.Dtos.Trade
{
    public class AnbargardaniDto
    {
        public int Row { get; set; }
        public string? Date { get; set; }
        public string? WarehouseName { get; set; }
        public int WarehouseId { get; set; }
        public string? User { get; set; }
        /// <summary>
        /// Starts as null despite its type, so callers must assign it before enumerating.
        /// </summary>
        public List<AnbargardaniItems> Items { get; set; } = null!;
    }
    public class AnbargardaniItems
    {
        public string? Product { get; set; }
        public decimal Quantity { get; set; }
        public decimal Contradiction { get; set; }
        public string? Unit { get; set; }
        public int Row { get; set; }
    }
}
