/*
 * One numbered component line of a production: which product is consumed, from which warehouse,
 * how much, and at what price.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class PrProductionArticles : EntityDef
    {
        public int Row { get; set; }
        public int ProductionId { get; set; }
        public PrProduction Production { get; set; }
        public int ComponentId { get; set; }
        public TrProducts Component { get; set; }
        /// <summary>
        /// Quantity keeps six decimals and the prices two. TotalPrice is stored as given and is not
        /// computed from Price and Quantity here.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,6)")]
        public decimal Quantity { get; set; }
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public string Desc { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice { get; set; }
    }
}
