/*
 * Represents an accounting document header with UId, Cat, description, subject, serial, SaleMali,
 * status, date and user. It also carries flags for automatic, transferred, active and
 * report-active documents, and an optional SourceUId. The merge fields link it to another
 * document, and its collections hold merged documents, merging articles and the references to
 * source records. ShallowCopy clones every field with MemberwiseClone, including Id.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;
using System;
using System.Collections.Generic;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// Through CatDef, the document gets a Children collection of AccDocArticles on top of
    /// EntityDef's Id, deletion flag and audit fields.
    /// </summary>
    public class AccDocs : CatDef<AccDocArticles>
    {
        public int UId { get; set; }
        public DocCats Cat { get; set; }
        public string Desc { get; set; }

        public int SaleMaliId { get; set; }
        public MainSaleMali SaleMali { get; set; }

        public DocStatus Status { get; set; }
        public DateTime DocDate { get; set; }

        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public int? MergingDocId { get; set; }
        public AccDocs MergingDoc { get; set; }

        /// <summary>
        /// New documents start with IsAuto, IsActive and IsActiveReport set to true. Code that
        /// creates a manual or inactive document must clear these flags itself.
        /// </summary>
        public bool IsAuto { get; set; } = true;

        public bool IsCreateFromMerge { get; set; }

        public string Subject { get; set; }

        public string Serial { get; set; }

        public bool IsTransfered { get; set; }

        public bool IsActive { get; set; } = true;
        public int? SourceUId { get; set; }
        public bool IsActiveReport { get; set; } = true;


        public virtual ICollection<AccDocArticles> MergingArticles { get; set; }
        public virtual ICollection<AccDocs> MergedDocs { get; set; }

        public ICollection<AccDocReferences> DocReferences { get; set; }


        public AccDocs ShallowCopy() => (AccDocs)MemberwiseClone();
    }
}
