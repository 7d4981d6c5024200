/*
 * Wraps a surgery, visible only inside this assembly, exposing its checklist, converted date,
 * patient full name and status description; Patient must be loaded for the name.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    internal class SurgeryCheckListDto
    {
        public AkSurgery Surgery { get; set; }

        public AkSurgeryCheckList CheckList => Surgery.SurgeryCheckList;

        public int Row { get; set; }

        public string Date => Surgery.Date.ConvertMiladiToShamsi();

        public string PatientFullName => $"{Surgery.Patient.Name} {Surgery.Patient.LastName}";

        public string SurgeryStatus => Surgery.Status.GetDescription();
    }
}
