/*
 * Pairs a marketer with a marketer group for display as one label.
 */
using Velviria.Models.Entities;

namespace Velviria.Models.Dtos.Trade;
public class MarketerGroupDto
{
    public TrMarketers Marketer { get; set; }
    public TrMarketerGroups MarketerGroup { get; set; }
    /// <summary>
    /// A null group or marketer leaves that side empty, e.g. " - Ali".
    /// </summary>
    public string MarkterValue => MarketerGroup?.Name + " - " + Marketer?.Name;
}
