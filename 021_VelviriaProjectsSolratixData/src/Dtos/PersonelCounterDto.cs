/*
 * Wraps a turn report for a personnel counter list, with its Row, item rows set by the caller, a
 * converted date, the status description, and the manager's response date and time.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PersonelCounterDto
    {
        public AkTurnReports Report { get; set; }
        public List<PersonelCounterItemDto> Items { get; set; }
        public int Row { get; set; }

        public string Date => Report.Date.ConvertMiladiToShamsi();

        public string Status => Report.ReportStatus.GetDescription();

        /// <summary>
        /// Both manager values are null while ManagerResponseDate has no value.
        /// </summary>
        public string ManagerDate => Report.ManagerResponseDate?.ConvertMiladiToShamsi();

        public TimeSpan? ManagerTime => Report.ManagerResponseDate?.TimeOfDay;
    }
}
