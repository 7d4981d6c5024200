/*
 * A cost line for a product, charged to one account at a unit price with two decimals. FormulaName
 * is plain text, so rows for the same formula are grouped only by matching strings.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class PrFormulaCosts : EntityDef
    {
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
        public string Desc { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal UnitPrice { get; set; }
        public string FormulaName { get; set; }
    }
}
