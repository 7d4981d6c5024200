/*
 * Holds a patient search result; PatientInfo joins the name, mobile and national code with " - "
 * after a leading space.
 */
namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PatientFindDto
    {
        public int PatientId { get; set; }

        public string FullName { get; set; }

        public string Mobile { get; set; }

        public string NationalCode { get; set; }

        public string PatientInfo => $" {FullName} - {Mobile} - {NationalCode}";
    }
}
