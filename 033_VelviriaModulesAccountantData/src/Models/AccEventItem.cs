using Velviria.Models.Dtos;

namespace Velviria.Modules.Accountant.Data.Models;

// The float filters of the review filter dialog (ids from AccFindRequest) and their summary text.
public class AccEventItem : AccFindRequest
{
    public string Floats { get; set; }
}
