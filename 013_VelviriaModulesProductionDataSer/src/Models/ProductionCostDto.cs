namespace Velviria.Modules.Production.Data.Models;

public class ProductionCostDto
{
    public ProductionCostDto(CostDto cost, int row)
    {
        Cost = cost;
        Row = row;
    }

    public CostDto Cost { get; set; }
    public int Row { get; set; }
    public decimal TotalPrice { get; set; }
}
