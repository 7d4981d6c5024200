using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class ElRepairReason : EntityDef
{
    public string Description { get; set; }
}
