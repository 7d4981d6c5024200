/*
 * One product on a cashier chair, with a quantity and a price, each stored with two decimal
 * places.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrCashierChairArticles : EntityDef
    {
        /// <summary>
        /// ChairId and ProductId are non-nullable, so every line names both.
        /// </summary>
        public int ChairId { get; set; }

        public TrCashierChairs Chair { get; set; }

        public int ProductId { get; set; }

        public TrProducts Product { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
    }
}
