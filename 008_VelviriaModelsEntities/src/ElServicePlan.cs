using Velviria.Models.Base;
using System;

namespace Velviria.Models.Entities;

public class ElServicePlan : EntityDef
{
    public DateTime Date { get; set; }
    public int PersonId { get; set; }
    public FloatPersons Person { get; set; }
    public int? ServicemanId { get; set; }
    public ElServiceman Serviceman { get; set; }
    public bool IsAdded { get; set; }
}
