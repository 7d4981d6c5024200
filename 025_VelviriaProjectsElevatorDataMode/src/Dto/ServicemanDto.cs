/*
 * Wraps an ElServiceman with a row number, 0 when omitted, and exposes the name of its linked
 * person.
 */
using System.Runtime.CompilerServices;
using Velviria.Models.Entities;

namespace Velviria.Projects.Elevator.Data.Models.Dto
{
    public class ServicemanDto : NumericDto<ElServiceman>
    {
        public ServicemanDto(ElServiceman item) : base(item, 0)
        {
        }

        public ServicemanDto(ElServiceman item, int row) : base(item, row)
        {
        }

        /// <summary>
        /// Null if Person or its FloatItem is null.
        /// </summary>
        public string PersonName => Item.Person?.FloatItem?.Name;
    }
}
