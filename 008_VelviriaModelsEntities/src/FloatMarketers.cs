/*
 * Marketer details of one float item: a discount given as a DiscountType plus a DiscountValue kept
 * to two decimals, Username and Password strings, and a UId number.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class FloatMarketers : EntityDef
    {
        public int FloatItemId { get; set; }
        public FloatItems FloatItem { get; set; }
        public DiscountTypes DiscountType { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal DiscountValue { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int UId { get; set; }
    }
}
