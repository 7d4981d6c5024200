using Velviria.Models.Base;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    public class ExReceives : EntityDef
    {
        public int UId { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan Time { get; set; }
        public string Desc { get; set; }
        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }
        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public ICollection<ExReceiveArticles> ReceiveArticles { get; set; }
        public AccDocReferences DocReference { get; set; }
    }
}
