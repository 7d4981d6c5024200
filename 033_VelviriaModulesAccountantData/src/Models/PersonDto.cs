using Velviria.Models.Entities;

namespace Velviria.Modules.Accountant.Data.Models;

// A row of the persons list: the person, its float item's name and the groups the item is in.
public class PersonDto
{
    public int Id { get; set; }
    public int FloatItemId { get; set; }
    public int UId { get; set; }
    public string Name { get; set; }
    public string NationalCode { get; set; }
    public string Mobile { get; set; }
    public string Phone { get; set; }
    public string Address { get; set; }
    public string Province { get; set; }
    public string City { get; set; }
    public List<FloatGroups> Groups { get; set; } = new();
    public string GroupNames => string.Join(" , ", Groups?.Select(a => a?.Name) ?? []);
}
