/*
 * Holds one product-in-warehouse stock line: the two entities with their ids, plus decimal figures
 * for balance, input, output, prior quantity, real balance, consumed components and production.
 * Every figure is set by the caller, and nothing is derived.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class MojudiDto
    {
        public TrProducts Product { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public int ProductId { get; set; }
        public int WarehouseId { get; set; }
        public decimal Mojudi { get; set; }
        public decimal Input { get; set; }
        public decimal Output { get; set; }
        public decimal PreQuantity { get; set; }
        public decimal RealMojudi { get; set; }
        public decimal ConsumedComponent { get; set; }
        public decimal Production { get; set; }
    }
}
