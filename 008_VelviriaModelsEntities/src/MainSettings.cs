/*
 * A keyed setting within a scope, with separate decimal, int, string and bool slots. The SaleMali
 * link is optional, so a setting may apply generally or to one period. Nothing here picks which
 * slot is meant.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class MainSettings : EntityDef
    {
        public SettingScopes SettingScope { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal DecimalValue { get; set; }
        public int IntValue { get; set; } = 0;
        public string StringValue { get; set; }
        public bool BoolValue { get; set; }
        public string Key { get; set; }
        public int? SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
    }
}
