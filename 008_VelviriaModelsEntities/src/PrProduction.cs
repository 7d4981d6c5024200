/*
 * Records one production of a product by a user into a warehouse within a SaleMali: quantity, unit
 * and total price, reason, a temporary flag, and a date and time. Consumed components sit in
 * ProductionArticles and added costs in ProductionCosts. DocReference points to one linked
 * accounting reference.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class PrProduction : EntityDef
    {
        /// <summary>
        /// Stamps Time with the current local time of day and leaves Date at its default. Any value
        /// assigned after construction replaces either one.
        /// </summary>
        public PrProduction()
        {
            Time = DateTime.Now.TimeOfDay;
        }
        public int UId { get; set; }
        public DateTime Date { get; set; }
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Quantity keeps six decimals while the prices keep two, so 0.125 units at 40.00 is stored
        /// exactly.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,6)")]
        public decimal Quantity { get; set; }
        public MainUsers User { get; set; }
        public string Desc { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice { get; set; }
        public bool IsTemp { get; set; }
        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public ProductionReasons ProductionReason { get; set; }
        public TimeSpan Time { get; set; }
        public ICollection<PrProductionArticles> ProductionArticles { get; set; }
        public ICollection<PrProductionCosts> ProductionCosts { get; set; }
        public AccDocReferences DocReference { get; set; }
    }
}
