using Velviria.Models.Base;
using System;

namespace Velviria.Models.Entities;

public class ElRepair : EntityDef
{
    public int UId { get; set; }
    public int PersonId { get; set; }
    public FloatPersons Person { get; set; }
    public string AnnouncerName { get; set; }
    public string AnnouncerPhone { get; set; }
    public string PersonDescription { get; set; }
    public string Description { get; set; }
    public DateTime? RepairDate { get; set; }
    public bool IsFixed { get; set; }
    public int UnitNo { get; set; }
    public int? ReasonId { get; set; }
    public ElRepairReason Reason { get; set; }
    public int? UnitId { get; set; }
    public ElRepairUnit Unit { get; set; }
    public int? ServicemanId { get; set; }
    public ElServiceman Serviceman { get; set; }
}
