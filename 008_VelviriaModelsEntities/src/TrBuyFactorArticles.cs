/*
 * One line of a purchase factor: product, quantity, unit and user unit, warehouse, and price, tax,
 * Avarez, discount, final and total price. It also holds product variables, an optional expire
 * date and the purchase returns that reference the line.
 */
using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBuyFactorArticles : EntityDef
    {
        public int Row { get; set; }

        public int BuyFactorId { get; set; }
        public TrBuyFactors BuyFactor { get; set; }

        public int ProductId { get; set; }
        public TrProducts Product { get; set; }

        /// <summary>
        /// Quantity is DECIMAL(24,10), ten decimal places against two for the money columns, so
        /// 0.0000012345 is kept exactly.
        /// </summary>
        [Column(TypeName = "DECIMAL(24,10)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Tax { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Avarez { get; set; }


        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Discount { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal FinalPrice { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice { get; set; }

        public int UnitId { get; set; }
        public TrUnits Unit { get; set; }

        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }

        public string Desc { get; set; }


        public int UserUnitId { get; set; }
        public TrUnits UserUnit { get; set; }

        /// <summary>
        /// CustomerDiscountPercent is stored apart from the Discount amount; both keep two decimal
        /// places.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal CustomerDiscountPercent { get; set; }

        public bool ShowPackage { get; set; }

        public ICollection<TrArticleProductVars> Vars { get; set; }

        public ICollection<TrBackOfBuys> BackOfBuys { get; set; }


        /// <summary>
        /// Nullable, so a line without an expire date stores null.
        /// </summary>
        public System.DateTime? ExpireDate { get; set; }
    }
}
