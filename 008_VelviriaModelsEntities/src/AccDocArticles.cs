/*
 * Holds one line of an accounting document: an Amount on an account with an ArticleNature, a row
 * number, status, optional user and optional merge document. ShallowCopy uses MemberwiseClone, so
 * the copy keeps the same Id, and its navigation properties and collections point at the same
 * objects as the source.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class AccDocArticles : EntityDef
    {
        public int Row { get; set; }

        public int DocId { get; set; }
        public AccDocs Doc { get; set; }
        public int AccountId { get; set; }
        public AccAccounts Account { get; set; }
        public ArticleNature Type { get; set; }

        /// <summary>
        /// Amount is stored with two decimal places in a precision-18 column.
        /// </summary>
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Amount { get; set; }
        public string Desc { get; set; }
        public bool IsActive { get; set; }
        public ArticleStatus Status { get; set; }

        public int? UserId { get; set; }
        public MainUsers User { get; set; }

        /// <summary>
        /// This CreatedAt is declared again here, so it hides the one on EntityDef; both default to
        /// DateTime.Now at construction.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;


        public string TrackNum { get; set; }

        public int? MergingDocId { get; set; }
        public AccDocs MergingDoc { get; set; }

        public virtual ICollection<FloatDocArticles> FloatDocArticles { get; set; }

        public AccDocArticles ShallowCopy() => (AccDocArticles)MemberwiseClone();

    }
}
