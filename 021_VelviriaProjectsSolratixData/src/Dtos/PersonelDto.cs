/*
 * Wraps a personnel entity with the description of its position's unit; Position must be non-null.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class PersonelDto
    {
        public AkPersonels Person  { get; set; }

        public string Unit => Person.Position.Unit.GetDescription();
    }
}
