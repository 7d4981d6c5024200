namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// One row of a person's weight balance: grams in or out with their rial value, and the running
/// remain after the row.
/// </summary>
public class ArgWeightBalanceDto
{
    public int Row { get; set; }
    public string Date { get; set; }
    public TimeSpan Time { get; set; }
    public string Serial { get; set; }
    public string Type { get; set; }
    public decimal Price { get; set; }
    public decimal Input { get; set; }
    public decimal InputPrice { get; set; }
    public decimal Output { get; set; }
    public decimal OutputPrice { get; set; }
    public decimal Remain { get; set; }
    public decimal RemainPrice { get; set; }
}
