using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// A named formula (bill of materials) for one product, with its components and costs.
    /// </summary>
    public class FacFormulas : EntityDef
    {
        public string Name { get; set; }
        public string Desc { get; set; }
        public int ProductId { get; set; }
        public TrProducts Product { get; set; }
        public ICollection<FacFormulaComponents> Components { get; set; }
        public ICollection<FacFormulaCosts> Costs { get; set; }
        public ICollection<FacProductions> Productions { get; set; }
    }
}
