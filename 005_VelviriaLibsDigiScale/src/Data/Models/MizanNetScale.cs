namespace Velviria.Libs.DigiScale.Data.Models;

public class MizanNetScale
{
    public int ScaleId { get; set; }

    public string? Name { get; set; }

    public string? IpAddress { get; set; }

    public virtual ICollection<MizanNetCommand> MizanNetCommands { get; set; } = new List<MizanNetCommand>();

    public virtual ICollection<MizanNetTotal> MizanNetTotals { get; set; } = new List<MizanNetTotal>();
}
