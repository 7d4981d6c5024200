using Velviria.Models.Base;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// An offset trade between a buyer and a seller on the Argon platform.
    /// </summary>
    public class ArgOffsets : EntityDef
    {
        public Guid Serial { get; set; }
        public DateTime Date { get; set; }
        [Column(TypeName = "DECIMAL(18,13)")]
        public decimal Amount { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Price { get; set; }
        public int BuyerId { get; set; }
        public FloatItems Buyer { get; set; }
        public int SellerId { get; set; }
        public FloatItems Seller { get; set; }
    }
}
