/*
 * Flat report row linking a serviceman, a service type, a person, a date and a price, with the
 * type and date also exposed as display strings through GetDescription and ConvertMiladiToShamsi.
 */
using System;
using Velviria.Models.Helpers.Extensions;
using Velviria.Projects.Elevator.Data.Models.Enums;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ServicemanReportDto
    {
        public int Row { get; set; }
        public int ServicemanId { get; set; }
        public string ServicemanName { get; set; }
        public ServiceTypes ServiceType { get; set; }

        public string PersianServiceType => ServiceType.GetDescription();
        public int PersonId { get; set; }
        public string PersonName { get; set; }
        public DateTime Date { get; set; }

        public string PersianDate => Date.ConvertMiladiToShamsi();

        public decimal Price { get; set; }

        public string Description { get; set; }
    }
}
