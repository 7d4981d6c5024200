/*
 * Wraps an ElService with its date and status as display strings and its articles as numbered
 * CustomerServiceArticleDto items.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ServiceListDto : NumericDto<ElService>
    {
        public ServiceListDto(ElService item, int row) : base(item, row)
        {
        }

        public string Date => Item.Date.ConvertMiladiToShamsi();

        /// <summary>
        /// Rebuilds the list on every read, with rows starting at 1.
        /// </summary>
        public List<CustomerServiceArticleDto> Articles => Item.Articles.Select((a, i) =>
            new CustomerServiceArticleDto(a, i + 1)).ToList();

        public string ServiceStatus => Item.Status.GetDescription();
    }
}
