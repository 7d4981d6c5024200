/*
 * A named ruling with its own UId number; it belongs to one SalDefs row and is referenced by a
 * list of SalContracts.
 */
using Velviria.Models.Base;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class SalRulings : EntityDef
    {
        public int SalDefId { get; set; }
        public SalDefs SalDef { get; set; }
        public int UId { get; set; }
        public string Name { get; set; }

        public List<SalContracts> Contracts { get; set; }
    }
}
