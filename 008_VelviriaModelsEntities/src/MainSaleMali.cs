/*
 * A period record with a UID, a description, and optional From and Until dates, so either end may
 * be left open. Documents and receives refer to it.
 */
using Velviria.Models.Base;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class MainSaleMali : EntityDef
    {
        public int UID { get; set; }
        public string Desc { get; set; }
        public DateTime? From { get; set; }
        public DateTime? Until { get; set; }
        public virtual ICollection<AccDocs> Docs { get; set; }
        public ICollection<ExReceives> Receives { get; set; }
    }
}
