/*
 * Presents one AkSurgeryServices record with its service and section names. Paid and IsDone are
 * assigned by whoever creates the view.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos;

public class SurgeryServiceDto
{
    public AkSurgeryServices SurgeryService { get; set; }
    public int Row { get; set; }

    public string Service => SurgeryService.Service.Name;
    public string Section => SurgeryService.Service.Section.Name;

    public decimal Price => SurgeryService.Price;

    public decimal Paid { get; set; }
    /// <summary>
    /// Paid starts at 0, so Remain equals Price until Paid is assigned; a price of 300 with 120
    /// paid gives 180.
    /// </summary>
    public decimal Remain => Price - Paid;

    public bool IsDone { get; set; }
}
