using Velviria.Models.Entities;

namespace Velviria.Modules.Salary.Data.Models.Dtos;

public class TaxRuleDto
{
    public SalTaxRules TaxRule { get; set; }
    public int Row { get; set; }
}
