/*
 * Wraps an ElContract with a display row number and exposes its start and end dates as strings
 * produced by ConvertMiladiToShamsi.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ContractDto : NumericDto<ElContract>
    {
        /// <summary>
        /// Row defaults to 0 when no position is given.
        /// </summary>
        public ContractDto(ElContract contract) : base(contract, 0)
        {
        }

        public ContractDto(ElContract contract, int row) : base(contract, row)
        {
        }

        public string StartDate => Item.StartDate.ConvertMiladiToShamsi();
        public string EndDate => Item.EndDate.ConvertMiladiToShamsi();
    }
}
