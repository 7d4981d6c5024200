/*
 * Wraps a product-warehouse stock entity with two balances and a row number, all set by callers.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos
{
    public class ProductWarehouseMojudiDto
    {
        public TrProductWarehouseMojudi ProductWarehouseMojudi { get; set; }

        public decimal Mojudi { get; set; }

        public decimal MainWarehouseMojudi { get; set; }

        public int Row { get; set; }
    }
}
