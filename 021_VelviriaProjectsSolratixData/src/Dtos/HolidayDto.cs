/*
 * Wraps a holiday entity and exposes its start and end dates as strings, converted by
 * ConvertMiladiToShamsi on each read.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class HolidayDto
    {
        public AkHolidays Holiday { get; set; }

        public string FromDate => Holiday.FromDate.ConvertMiladiToShamsi();

        public string UntilDate => Holiday.UntilDate.ConvertMiladiToShamsi();
    }
}
