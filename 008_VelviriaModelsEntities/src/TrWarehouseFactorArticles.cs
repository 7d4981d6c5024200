/*
 * Entity for one line of a TrWarehouseFactors document. Each line holds a product, quantity and
 * unit price in a given warehouse, along with a Row number and two unit references, Unit and
 * UserUnit.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class TrWarehouseFactorArticles : EntityDef
    {
        public int Row { get; set; }

        #region Foreign Keys

        public int WarehouseFactorId { get; set; }
        public TrWarehouseFactors WarehouseFactor { get; set; }

        public int ProductId { get; set; }
        public TrProducts Product { get; set; }

        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Quantity { get; set; }

        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
       
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal FinalPrice
        {
            // Computed on each read. For example, Quantity 2.5 and Price 1000.00 give 2500.000, a
            // product that can carry more decimals than the DECIMAL(18,2) column keeps.
            get => Quantity * Price;
            set => value = Price * Quantity;
        }

        public int UnitId { get; set; }
        public TrUnits Unit { get; set; }

        public int WarehouseId { get; set; }
        public TrWarehouses Warehouse { get; set; }

        public string Desc { get; set; }

        public int UserUnitId { get; set; }
        public TrUnits UserUnit { get; set; }

        public bool ShowPackage { get; set; }

        public ICollection<TrArticleProductVars> Vars { get; set; }

        #endregion Foreign Keys
    }
}
