/*
 * Wraps an ElServicePlan with its date as a string and its person as a CustomerDto.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto;

public class ServicePlanDto : NumericDto<ElServicePlan>
{
    public ServicePlanDto(ElServicePlan item, int row): base(item, row)
    {
    }

    /// <summary>
    /// A new CustomerDto with row 0 is created on every read.
    /// </summary>
    public CustomerDto Customer => new(Item.Person);
    public string Date => Item.Date.ConvertMiladiToShamsi();
}
