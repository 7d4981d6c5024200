/*
 * A contact attached to a FloatPersons row, with name, role and phone as free text, a Row number
 * and an IsAlternativePerson flag.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class FloatPersonRelations : EntityDef
    {
        public int PersonId { get; set; }
        public FloatPersons Person { get; set; }
        public string Name { get; set; }
        public string Role { get; set; }
        public string Phone { get; set; }
        public int Row { get; set; }
        public bool IsAlternativePerson { get; set; }
    }
}
