/*
 * Names a position within an AkUnits unit and lists the personnel who hold it.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkPositions : EntityDef
    {
        public AkUnits Unit { get; set; }
        public string Name { get; set; }

        public ICollection<AkPersonels> Personels { get; set; }
    }
}
