/*
 * Customer search criteria: optional name and group filters plus paging that by default skips
 * nothing and takes up to int.MaxValue rows.
 */
using Velviria.Projects.Elevator.Data.Models.Enums;

namespace Velviria.Projects.Elevator.Data.Models.Inputs
{
    public class CustomerFindRequest
    {
        public string? PersonName { get; set; }

        public int Skip { get; set; } = 0;
        public int Take { get; set; } = int.MaxValue;

        public int? GroupId { get; set; } = null;
    }
}
