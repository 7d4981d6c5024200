using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class ExChequeStatuses : EntityDef
    {
        public int ChequeId { get; set; }
        public ExCheques Cheque { get; set; }
        public ChequeStatuses ChequeStatus { get; set; }
        public int Row { get; set; }
        public DateTime Date { get; set; }
        public string Desc { get; set; }

        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
        public int? FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int? PersonId { get; set; }
        public FloatItems Person { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public ICollection<AccDocReferences> DocReferences { get; set; }
    }
}
