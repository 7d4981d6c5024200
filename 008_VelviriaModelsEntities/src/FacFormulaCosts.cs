using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class FacFormulaCosts : EntityDef
    {
        public int FormulaId { get; set; }
        public FacFormulas Formula { get; set; }
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
        public string Desc { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal UnitPrice { get; set; }
    }
}
