using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class ElRepairUnit : EntityDef
{
    public string Name { get; set; }
}
