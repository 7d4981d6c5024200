/*
 * Pairs a cheque notebook entity with its display row number.
 */
using Velviria.Models.Entities;

namespace Velviria.Modules.Exchequer.Data.Models.Dtos
{
    public class NotebookDto
    {
        public ExCheckNotebooks? Notebook { get; set; }
        public int Row { get; set; }
    }
}
