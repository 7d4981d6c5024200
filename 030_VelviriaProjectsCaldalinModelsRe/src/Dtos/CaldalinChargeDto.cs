using Velviria.Models.Entities;

namespace Velviria.Projects.Caldalin.Models.Dtos;
public class CaldalinChargeDto
{
    public CaldalinCharge CaldalinCharge { get; set; }
}
