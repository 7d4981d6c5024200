namespace Velviria.Modules.Trade.Main.ViewModels;

public class FactorArticleDto
{
    public int Row { get; set; }
    public string Product { get; set; }
    public string Cat { get; set; }
    public string Unit { get; set; }
    public string Warehouse { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal Discount { get; set; }
    public decimal Tax { get; set; }
    public decimal Avarez { get; set; }
    public decimal TotalPrice { get; set; }
    public decimal FinalPrice { get; set; }
}
