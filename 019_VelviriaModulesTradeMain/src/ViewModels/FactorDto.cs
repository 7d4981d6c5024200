namespace Velviria.Modules.Trade.Main.ViewModels;

public class FactorDto
{
    public int Row { get; set; }
    public int UId { get; set; }
    public int DocUId { get; set; }
    public string Date { get; set; }
    public string FactorType { get; set; }
    public string Person { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal TotalDiscount { get; set; }
    public decimal TotalTax { get; set; }
    public decimal FinalPrice { get; set; }
    public IEnumerable<FactorArticleDto> Articles { get; set; }
}
