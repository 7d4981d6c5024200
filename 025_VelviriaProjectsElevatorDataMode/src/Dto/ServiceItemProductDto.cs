/*
 * Wraps an ElServiceArticleProducts line with a row number; TotalPrice is Price times Quantity,
 * e.g. 250 times 4 gives 1000.
 */
using Velviria.Models.Entities;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ServiceItemProductDto : NumericDto<ElServiceArticleProducts>
    {
        public ServiceItemProductDto(ElServiceArticleProducts item, int row) : base(item, row)
        {
        }

        public decimal TotalPrice => Item.Price * Item.Quantity;
    }
}
