/*
 * One line of a returned purchase: product, quantity, unit and user unit, and warehouse, plus
 * price figures with discount, tax and Avarez.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBackOfBuysArticles : EntityDef
    {
        /// <summary>
        /// Row is an ordinary int; nothing in the entity keeps it unique within one
        /// BackOfBuyFactorId.
        /// </summary>
        public int Row { get; set; }

        public int BackOfBuyFactorId { get; set; }
        public TrBackOfBuys BackOfBuyFactor { get; set; }

        public int ProductId { get; set; }
        public TrProducts Product { get; set; }

        /// <summary>
        /// Every amount column here is DECIMAL(18,2): up to 16 digits before the point and 2 after.
        /// A quantity of 1.5 fits, but 1.125 loses its third place.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal FinalPrice { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Tax { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Avarez { get; set; }

        /// <summary>
        /// UnitId and UserUnitId both reference TrUnits, so one line can carry two different units.
        /// </summary>
        public int UnitId { get; set; }
        public TrUnits Unit { get; set; }

        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }

        public string Desc { get; set; }


        public int UserUnitId { get; set; }
        public TrUnits UserUnit { get; set; }
    }
}
