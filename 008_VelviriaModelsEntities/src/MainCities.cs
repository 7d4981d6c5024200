/*
 * A city with a UId and a name. It belongs to exactly one province through the required
 * ProvienceId and lists the persons placed in it.
 */
using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class MainCities:EntityDef
    {
        public int UId { get; set; }
        public string Name { get; set; }
        public int ProvienceId { get; set; }
        public MainProviences Provience { get; set; }
        public ICollection<FloatPersons> Persons { get; set; }
    }
}
