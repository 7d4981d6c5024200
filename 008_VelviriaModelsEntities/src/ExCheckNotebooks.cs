using Velviria.Models.Base;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class ExCheckNotebooks : EntityDef
    {
        public string Name { get; set; }
        public int PagesCount { get; set; }
        public int BankId { get; set; }
        public ExBanks Bank { get; set; }
        public ICollection<ExCheckNotebookPages> Pages { get; set; }
    }
}
