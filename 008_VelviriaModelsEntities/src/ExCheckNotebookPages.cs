using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class ExCheckNotebookPages : EntityDef
    {
        public int Page { get; set; }
        public string Number { get; set; }
        public bool IsUsed { get; set; }
        public int NotebookId { get; set; }
        public ExCheckNotebooks Notebook { get; set; }
    }
}
