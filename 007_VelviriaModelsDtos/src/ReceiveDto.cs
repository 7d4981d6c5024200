/*
 * Builds a receive's article rows and totals on demand from the ExReceives entity; nothing is
 * cached.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos
{
    public class ReceiveDto
    {
        public ExReceives Receive { get; set; }

        /// <summary>
        /// Rebuilt on every read, with 1-based Row numbers in list order. TotalCount and TotalPrice
        /// each rebuild it too.
        /// </summary>
        public List<ReceiveArticleDto> Articles { get => Receive.ReceiveArticles.Select((a, i) => new ReceiveArticleDto { Cheque = a.Cheque != null ? new() { new ChequeDto { Cheque = a.Cheque } } : null, ReceiveArticle = a, Row = i + 1 }).ToList(); }

        public int TotalCount { get => Articles.Count; }

        public decimal TotalPrice { get => Articles.Sum(a => a.ReceiveArticle.Price); }

        public string Date { get => Receive.Date.ConvertMiladiToShamsi("yyyy/MM/dd"); }

        public int? DocUId { get => Receive.DocReference?.Doc?.UId; }
    }
}
