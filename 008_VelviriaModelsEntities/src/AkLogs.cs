/*
 * Logs an AkOperations operation of an AkLogTypes type, made by a user against TxId. It carries a
 * nullable Desc and a nullable UnmodifiedValue text.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkLogs : EntityDef
    {
        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public AkOperations Operation { get; set; }

        public AkLogTypes LogType { get; set; }

        public int TxId { get; set; }

        public string? Desc { get; set; }

        public string? UnmodifiedValue { get; set; }
    }
}
