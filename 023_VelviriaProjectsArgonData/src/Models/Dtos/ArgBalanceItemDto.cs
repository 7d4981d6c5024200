using Velviria.Models.Enums.Entities;
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// One gold movement of a person: Amount in grams, Price per gram in rials.
/// </summary>
public class ArgBalanceItemDto
{
    public decimal Amount { get; set; }
    public DateTime Date { get; set; }
    public TimeSpan Time { get; set; }
    public string Serial { get; set; }
    public PriceSides Side { get; set; }
    public ArgBalanceTypes BalanceType { get; set; }
    public decimal Price { get; set; }
}
