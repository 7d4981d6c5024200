namespace Velviria.Projects.Argon.Data.Models.Dtos;

/// <summary>
/// One day of the collective report: sells, buys and offsets in the accounting software.
/// </summary>
public class ArgCollectiveModel
{
    public int Row { get; set; }
    public DateTime Date { get; set; }
    public decimal TotalVelviriaSell { get; set; }
    public int CountVelviriaSell { get; set; }
    public decimal TotalVelviriaBuy { get; set; }
    public int CountVelviriaBuy { get; set; }
    public decimal TotalVelviriaOffset { get; set; }
    public int CountVelviriaOffset { get; set; }
}
