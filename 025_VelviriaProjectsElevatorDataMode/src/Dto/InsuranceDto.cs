/*
 * Wraps an ElDeviceInsurance for display, turning its start and end dates into strings via
 * ConvertMiladiToShamsi and its type and company enum values into their descriptions via
 * GetDescription.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums;
using Velviria.Models.Enums.Elevator;
using Velviria.Models.Helpers.Extensions;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class InsuranceDto : NumericDto<ElDeviceInsurance>
    {
        public InsuranceDto(ElDeviceInsurance item, int row) : base(item, row)
        {
        }

        public string StartDate => Item.StartDate.ConvertMiladiToShamsi();
        public string EndDate => Item.EndDate.ConvertMiladiToShamsi();
        public string InsuranceType => Item.InsuranceType.GetDescription();
        public string InsuranceCompany => Item.InsuranceCompany.GetDescription();
    }
}
