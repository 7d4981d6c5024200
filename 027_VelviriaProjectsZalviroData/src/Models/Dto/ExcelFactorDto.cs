using Velviria.Projects.Zalviro.Data.Models.Enums;

namespace Velviria.Projects.Zalviro.Data.Models.Dto
{
    public class ExcelFactorDto
    {
        public string Date { get; set; }
        public ExcelPersonDto Person { get; set; }
        public ExcelCheckoutTypes CheckoutType { get; set; }
        public ExcelProductDto Product { get; set; }
        public decimal Amount { get; set; }
        public decimal TaxPercent { get; set; }
        public decimal Price { get; set; }
        public decimal Discount { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal Tax { get; set; }
        public decimal FinalPrice { get; set; }
    }
}
