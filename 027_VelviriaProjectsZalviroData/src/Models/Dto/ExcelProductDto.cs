using Velviria.Projects.Zalviro.Data.Models.Enums;

namespace Velviria.Projects.Zalviro.Data.Models.Dto
{
    public class ExcelProductDto
    {
        public ExcelOperationTypes ProductType { get; set; }
        public string Identifier { get; set; }
        public string Desc { get; set; }
        public string TaxCode { get; set; }
        public ExcelUnits Unit { get; set; }
    }
}
