using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class ExReceiveArticles : EntityDef
    {
        public int ReceiveId { get; set; }
        public ExReceives Receive { get; set; }
        public ReceiveTypes ReceiveType { get; set; }
        public ReceiveReasons Reason { get; set; }
        public int ReasonUId { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        public string Desc { get; set; }
        public string PeygiriNum { get; set; }

        public int FromAccountId { get; set; }
        public AccAccounts FromAccount { get; set; }
        public int ToAccountId { get; set; }
        public AccAccounts ToAccount { get; set; }
        public int FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int PersonId { get; set; }
        public FloatItems Person { get; set; }
        public int? BankId { get; set; }
        public ExBanks Bank { get; set; }
        public int? ChequeId { get; set; }
        public ExCheques Cheque { get; set; }
    }
}
