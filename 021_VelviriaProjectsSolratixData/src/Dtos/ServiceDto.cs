/*
 * Pairs a service entity with its Row number in a list.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class ServiceDto
    {
        public AkServices Service { get; set; }

        public int Row { get; set; }
    }
}
