namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// One day's total and row count, as the collective queries return them.
/// </summary>
public class ArgCollectiveDto
{
    public DateTime Date { get; set; }
    public decimal TotalPrice { get; set; }
    public int TotalCount { get; set; }
}
