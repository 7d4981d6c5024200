/*
 * A log entry made by a user. TxType and TxId name the affected record by kind and key, without a
 * navigation property, and Desc and DebugView hold free text.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class MainLogs:EntityDef
    {
        public TxTypes TxType { get; set; }
        public int TxId { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public string Desc { get; set; }
        public string DebugView { get; set; }
    }
}
