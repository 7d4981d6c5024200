using Velviria.Models.Entities;

namespace Velviria.Modules.Salary.Models.Dtos;

public class PaySlipDto
{
    public SalContracts Contract { get; set; }
    // The contract is loaded with the pay slips of the requested month only.
    public SalPaySlips PaySlip => Contract?.PaySlips?.FirstOrDefault();
    public int Row { get; set; }
    public int TotalDays { get; set; }
    public int WorkingDays { get; set; }
}
