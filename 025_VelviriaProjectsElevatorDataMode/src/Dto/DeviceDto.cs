/*
 * Wraps an ElPersonDevice and builds one name from brand, model, capacity and stop count, the two
 * numbers formatted N0 with group separators.
 */
using Velviria.Models.Entities;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class DeviceDto : NumericDto<ElPersonDevice>
    {
        public DeviceDto(ElPersonDevice device, int row) : base(device, row)
        {
        }

        public string DeviceName => $"{Item.Brand} {Item.Model}/{Item.Capacity:N0}-{Item.Stops:N0}";
    }
}
