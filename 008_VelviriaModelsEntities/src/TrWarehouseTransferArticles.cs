/*
 * Entity for one line of a TrWarehouseTransfers record. It holds a product, a quantity at five
 * decimals, a price at two, a Row number, and both a Unit and a UserUnit reference.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrWarehouseTransferArticles : EntityDef
    {
        #region foreign keys

        public int WarehouseTransferId { get; set; }
        public TrWarehouseTransfers WarehouseTransfer { get; set; }

        public int ProductId { get; set; }
        public TrProducts Product { get; set; }

        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Quantity { get; set; }

        public int UnitId { get; set; }
        public TrUnits Unit { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal TotalPrice
        {
            // Recomputed on each read and has no setter. For example, Price 120.50 and Quantity 3
            // give 361.50.
            get { return this.Price * this.Quantity; }
        }

        public int Row { get; set; }

        /// <summary>
        /// Required int rather than a nullable id, so every line needs a UserUnit as well as a
        /// Unit.
        /// </summary>
        public int UserUnitId { get; set; }

        public TrUnits UserUnit { get; set; }


        public bool ShowPackage { get; set; }

        public ICollection<TrArticleProductVars> Vars { get; set; }

        #endregion foreign keys

    }
}
