namespace Velviria.Libs.DigiScale.Data.Models;

// One item line of a scale receipt.
public class MizanNetDetail
{
    public int DetailId { get; set; }

    public int TotalId { get; set; }

    public int PluNo { get; set; }

    public decimal? Weight { get; set; }

    public decimal? UnitPrice { get; set; }

    public decimal? Price { get; set; }

    public virtual MizanNetTotal Total { get; set; } = null!;
}
