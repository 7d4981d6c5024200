/*
 * Four operation kinds; their underlying values run from 0 (Add) to 3 (Back).
 */
namespace Velviria.Modules.Trade.Data.Models
{
    public enum OldTxType
    {
        Add,
        Edit,
        Remove,
        Back
    }
}
