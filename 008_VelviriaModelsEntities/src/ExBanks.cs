using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class ExBanks : EntityDef
    {
        public int UId { get; set; }
        public string Name { get; set; }
        public string AcountNumber { get; set; }
        public string CardNumber { get; set; }
        public string ShebaNumber { get; set; }
        public string BranchCode { get; set; }

        public int BankAccountId { get; set; }
        public AccAccounts BankAccount { get; set; }
        public int PayableAccountId { get; set; }
        public AccAccounts PayableAccount { get; set; }
        public int UponReceptAccountId { get; set; }
        public AccAccounts UponReceptAccount { get; set; }

        public ICollection<ExCheckNotebooks> Notebooks { get; set; }
    }
}
