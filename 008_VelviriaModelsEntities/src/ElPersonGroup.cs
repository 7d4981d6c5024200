using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities;

public class ElPersonGroup : EntityDef
{
    public string Name { get; set; }
    public ICollection<ElPersonGroupItem> Items { get; set; }
}
