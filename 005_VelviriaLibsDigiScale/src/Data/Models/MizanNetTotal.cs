namespace Velviria.Libs.DigiScale.Data.Models;

// One sale receipt printed by a scale.
public class MizanNetTotal
{
    public int TotalId { get; set; }

    public int ScaleId { get; set; }

    public int ReceiptNo { get; set; }

    public DateTime? SaleDate { get; set; }

    public decimal? TotalPrice { get; set; }

    public virtual MizanNetScale Scale { get; set; } = null!;

    public virtual ICollection<MizanNetDetail> MizanNetDetails { get; set; } = new List<MizanNetDetail>();
}
