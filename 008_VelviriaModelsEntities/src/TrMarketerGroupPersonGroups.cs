/*
 * Join record linking one marketer group to one FloatGroups person group, one row per pair.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrMarketerGroupPersonGroups : EntityDef
{
    public int MarketerGroupId { get; set; }
    public TrMarketerGroups MarketerGroup { get; set; }
    public int PersonGroupId { get; set; }
    public FloatGroups PersonGroup { get; set; }
}
