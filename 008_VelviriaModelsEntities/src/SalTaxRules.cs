/*
 * One salary range, from FromSalary to ToSalary as whole numbers, with a TaxPercent and an
 * IsActive flag.
 */
using Velviria.Models.Base;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class SalTaxRules : EntityDef
    {
        public int FromSalary { get; set; }
        public int ToSalary { get; set; }
        public decimal TaxPercent { get; set; }
        public bool IsActive { get; set; }
    }
}
