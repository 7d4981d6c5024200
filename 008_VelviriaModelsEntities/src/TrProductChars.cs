/*
 * Assigns a string Value for one TrChars entry to one product, one row per pair.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities;

public class TrProductChars : EntityDef
{
    public int ProductId { get; set; }
    public TrProducts Product { get; set; }
    public int CharId { get; set; }
    public TrChars Char { get; set; }
    public string Value { get; set; }
}
