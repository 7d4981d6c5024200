using Velviria.Models.Enums.Entities;

namespace Velviria.Projects.Zalviro.Data.Models.Dto
{
    public class ExcelPersonDto
    {
        public ExcelPersonTypes PersonType { get; set; }
        public string NationalCode { get; set; }
        public string PersonName { get; set; }
        public string PostalCode { get; set; }
    }
}
