/*
 * Join record linking one product to one TrVariables entry, one row per pair.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrProductVars : EntityDef
{
    public int VarId { get; set; }
    public TrVariables Var { get; set; }
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
}
