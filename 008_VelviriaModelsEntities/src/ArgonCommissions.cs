using Velviria.Models.Base;
using Velviria.Models.Entities.Converters;
using Velviria.Models.Enums.Argon;
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// A commission charged on the Argon platform, with its fill (the matched trade) when known.
    /// </summary>
    [JsonConverter(typeof(ArgCommissionConverter))]
    public class ArgonCommissions : EntityDef
    {
        public Guid Serial { get; set; }
        public DateTime CreatedDateTime { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Commission { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Amount { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Percentage { get; set; }
        [Column(TypeName = "DECIMAL(18,5)")]
        public decimal Price { get; set; }
        public ArgonCoins Coin { get; set; }
        public ArgonCommissionTypes CommissionType { get; set; }
        public int PersonId { get; set; }
        public FloatItems Person { get; set; }
        public ArgonCommissionFill Fill { get; set; }
    }
}
