using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities;

public class ElPersonDevice : EntityDef
{
    public string Brand { get; set; }
    public string Model { get; set; }
    public string Description { get; set; }
    public byte Capacity { get; set; }
    public byte Stops { get; set; }
    public int PersonId { get; set; }
    public FloatPersons Person { get; set; }
    public ICollection<ElDeviceInsurance> Insurances { get; set; }
}
