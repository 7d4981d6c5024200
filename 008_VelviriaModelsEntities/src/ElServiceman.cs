using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities;

public class ElServiceman : EntityDef
{
    public int PersonId { get; set; }
    public FloatPersons Person { get; set; }
    public ICollection<ElService> Services { get; set; }
}
