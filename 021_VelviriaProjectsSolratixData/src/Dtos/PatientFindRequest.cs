/*
 * Carries optional patient search criteria and Take/Skip counts; nullable ints and strings let any
 * criterion be left unset.
 */
namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PatientFindRequest
    {
        public int? Take { get; set; }

        public int? Skip { get; set; }

        public int? UId { get; set; }

        public string Name { get; set; }

        public int? CityId { get; set; }

        public int? CountryId { get; set; }

        public string Phone { get; set; }

        public string Mobile { get; set; }

        public string NationalCode { get; set; }
    }
}
