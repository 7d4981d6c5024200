/*
 * Pairs an ElPersonDevice with a row number and a NewDescription text that callers set;
 * CustomerServiceArticleDto builds these for its device list.
 */
using Velviria.Models.Entities;
using Prism.Mvvm;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ServiceDeviceItemDto : NumericDto<ElPersonDevice>
    {
        public ServiceDeviceItemDto(ElPersonDevice device, int row) : base(device, row)
        {
        }

        public string NewDescription { get; set; }
    }
}
