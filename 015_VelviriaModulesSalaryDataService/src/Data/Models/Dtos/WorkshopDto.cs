using Velviria.Models.Entities;

namespace Velviria.Modules.Salary.Data.Models.Dtos;

public class WorkshopDto
{
    public SalWorkshops Workshop { get; set; }
    public int Row { get; set; }
}
