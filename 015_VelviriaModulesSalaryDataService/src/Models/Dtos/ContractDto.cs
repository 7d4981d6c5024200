using Velviria.Models.Entities;

namespace Velviria.Modules.Salary.Models.Dtos;

public class ContractDto
{
    public SalContracts Contract { get; set; }
    public int Row { get; set; }
}
