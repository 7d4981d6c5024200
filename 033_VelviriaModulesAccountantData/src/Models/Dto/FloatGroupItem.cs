using Velviria.Models.Entities;

namespace Velviria.Modules.Accountant.Data.Models.Dto;

// A float group with the (not deleted) items that belong to it.
public class FloatGroupItem
{
    public FloatGroups FloatGroup { get; set; }
    public List<FloatItems> FloatItems { get; set; } = new();
    public string Name => FloatGroup?.Name;
}
