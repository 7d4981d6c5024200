using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class ElPersonGroupItem : EntityDef
{
    public int GroupId { get; set; }
    public ElPersonGroup Group { get; set; }
    public int PersonId { get; set; }
    public FloatPersons Person { get; set; }
}
