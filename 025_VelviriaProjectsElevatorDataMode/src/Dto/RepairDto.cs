/*
 * Wraps an ElRepair, exposing its creation date and its optional repair date as converted strings.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto;

public class RepairDto : NumericDto<ElRepair>
{
    public RepairDto(ElRepair item, int row) : base(item, row)
    {
    }

    public string Date => Item.CreatedAt.ConvertMiladiToShamsi();
    /// <summary>
    /// Null when RepairDate has no value.
    /// </summary>
    public string RepairDate => Item.RepairDate?.ConvertMiladiToShamsi();
}
