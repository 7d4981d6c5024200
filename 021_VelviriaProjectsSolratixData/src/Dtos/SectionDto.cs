/*
 * Wraps a service section with a Row, its category description and a Services list set by the
 * caller.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class SectionDto
    {
        public AkServiceSections Section { get; set; }

        public string Name
        {
            get
            {
                return Section.Name;
            }
            // Assignments are discarded; Name always reads from Section.
            set { }
        }

        public int Row { get; set; }

        public string Category => Section.Category.GetDescription();

        public List<ServiceDto> Services { get; set; }
    }
}
