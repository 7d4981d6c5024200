/*
 * Wraps a patient entity with a Row number, formatted name and info strings, the Nationality
 * description, and the patient's turns as numbered TurnDto items.
 */
using Velviria.Models.Entities;
using Velviria.Models.Enums.Solratix;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PatientDto
    {
        public AkPatients Patient { get; set; }

        public string FullName => $"{Patient.Name} {Patient.LastName}";

        public string PatientInfo => $"{Patient.Name} {Patient.LastName} - {Patient.Mobile} - {Patient.NationalCode}";

        public int Row { get; set; }

        /// <summary>
        /// Numbers turns from 1 in collection order, building a new list on every read.
        /// </summary>
        public List<TurnDto> Turns => Patient.Turns
            .Select((a, i) => new TurnDto {Row = i + 1, Turn = a })
            .ToList();

        public string Nationality => Patient.Nationality.GetDescription();
    }
}
