namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// List row of one offset trade between a buyer and a seller.
/// </summary>
public class ArgOffsetDto
{
    public Guid Serial { get; set; }
    public string Date { get; set; }
    public TimeSpan Time { get; set; }
    public decimal Amount { get; set; }
    public decimal Price { get; set; }
    public ArgPersonDto Buyer { get; set; }
    public ArgPersonDto Seller { get; set; }
}
