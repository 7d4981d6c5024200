/*
 * A province with a UId and a name, listing its cities and the persons whose ProvienceId points to
 * it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class MainProviences:EntityDef
    {
        public int UId { get; set; }
        public string Name { get; set; }
        public ICollection<MainCities> Cities { get; set; }
        public ICollection<FloatPersons> Persons { get; set; }
    }
}
