/*
 * One line of a purchase request: product, row, quantity, unit and user unit, price figures,
 * description, a Remain amount, and the confirmation results recorded against it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class TrBuyRequestArticles : EntityDef
    {
        public int RequestId { get; set; }
        public TrBuyRequests Request { get; set; }
        public int ProductId { get; set; }
        public int Row { get; set; }
        public TrProducts Product { get; set; }
        /// <summary>
        /// Quantity uses DECIMAL(18,5), five decimal places, while Remain and the money columns use
        /// two; 2.12345 keeps all five places here.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,5)")]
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
        public decimal TotalPrice { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal FinalPrice { get; set; }
        public int UnitId { get; set; }
        public TrUnits Unit { get; set; }
        public string Desc { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Remain { get; set; }
        /// <summary>
        /// UserUnitId and UnitId both point at TrUnits, so a request line can hold two distinct
        /// units.
        /// </summary>
        public int UserUnitId { get; set; }
        public TrUnits UserUnit { get; set; }
        public ICollection<TrBuyRequestResults> BuyRequestResults { get; set; }
    }
}
