/*
 * One cost line of a production, charged to an account, with a unit price and a total.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class PrProductionCosts : EntityDef
    {
        public int ProductionId { get; set; }
        public PrProduction Production { get; set; }
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
        public string Desc { get; set; }
        /// <summary>
        /// Both amounts have scale 0, so they hold whole numbers only: 1250 fits, 1250.50 does not.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,0)")]
        public decimal UnitPrice { get; set; }
        [Column(TypeName = "DECIMAL(18,0)")]
        public decimal TotalPrice { get; set; }
    }
}
