using Velviria.Models.Entities;

namespace Velviria.Modules.Salary.Models.Dtos;

public class ShiftDto
{
    public SalShift Shift { get; set; }
}
