namespace Velviria.Modules.Trade.Data.Models;

public class GroupMojudiDto
{
    public List<ProductItemMojudiDto> Items { get; set; } = new();
    public string ProductName { get; set; }
    public int ProductUId { get; set; }
    public int ProductId { get; set; }
    public string CatName { get; set; }
    public int Row { get; set; }
    public double InputQuantity { get; set; }
    public double OutputQuantity { get; set; }
    public double Inputs => Items.Sum(a => a.Input);
    public double Outputs => Items.Sum(a => a.Output);
    public double FPMojudi => Items.FirstOrDefault()?.FirstPeriodQuantity ?? 0;
    public double PrePeriodMojudi => Items.FirstOrDefault()?.PrePeriodQuantity ?? 0;
    public double Mojudi => PrePeriodMojudi + (Inputs - Outputs);
    public double GroupMojudi => Inputs - Outputs;
    public double TotalInputPrice => Items.Sum(a => a.TotalInputPrice);
    public double TotalOutputPrice => Items.Sum(a => a.TotalOutputPrice);
    public double AvgPrice => Items.LastOrDefault()?.AvgPrice ?? 0;
    public double GroupRialiMojudi => AvgPrice * Mojudi;
}
