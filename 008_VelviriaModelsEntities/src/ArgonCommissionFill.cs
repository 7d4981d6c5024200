using Velviria.Models.Base;
using Velviria.Models.Entities.Converters;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// The trade (fill) behind one commission, with both sides' commissions.
    /// </summary>
    [JsonConverter(typeof(ArgCommissionFillConverter))]
    public class ArgonCommissionFill : EntityDef
    {
        public Guid Serial { get; set; }
        public int CommissionId { get; set; }
        public ArgonCommissions Commission { get; set; }
        public int? SellerPersonId { get; set; }
        public FloatItems SellerPerson { get; set; }
        public int? BuyerPersonId { get; set; }
        public FloatItems BuyerPerson { get; set; }
        public DateTime FillDateTime { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Price { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Amount { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal SellerCommission { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal BuyerCommission { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal SellerReferalCommission { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal BuyerReferalCommission { get; set; }
        public bool BuyerFilled { get; set; }
        public bool SellerFilled { get; set; }
    }
}
