/*
 * Groups a document with its article DTOs and derives a total and display strings from the
 * document's date, category, status and update time. TotalAmount sums Amount over Debtor articles
 * only; Creditor amounts are left out.
 */
using System.Collections.Generic;
using System.Linq;
using Velviria.Models.Base;
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;
using Velviria.Models.Enums.Entities;
using System;

namespace Velviria.Models.Dtos
{
    public class DocDto
    {
        public AccDocs Doc { get; set; }
        public List<DocArticleDto> Articles { get; set; } = new List<DocArticleDto>();
        public decimal TotalAmount => Articles.Where(a => a.Article.Type == ArticleNature.Debtor).Sum(a => a.Article.Amount);
        public string PersianDocDate => Doc.DocDate.ConvertMiladiToShamsi();
        public string DocCat => Doc.Cat.GetDescription();
        public string DocStatus => GetDocStatus(Doc.Status);
        public string UpdatedAt => GetUpdatedAt(Doc.UpdatedAt);

        /// <summary>
        /// Returns an empty string when no update time is set, and also when the conversion throws,
        /// so a bad date yields a blank field instead of an exception.
        /// </summary>
        private string GetUpdatedAt(DateTime? updatedAt)
        {
            if (updatedAt == null)
                return "";
            try { return updatedAt?.ConvertMiladiToShamsi(); }
            catch { return ""; }
        }

        /// <summary>
        /// Maps each listed DocStatus to a Persian label; any other value yields an empty string.
        /// </summary>
        private string GetDocStatus(DocStatus status)
        {
            switch (status)
            {
                case Enums.Entities.DocStatus.Failed:
                    return "شکست خورده";
                case Enums.Entities.DocStatus.PreDoc:
                    return "پیش نویس";
                case Enums.Entities.DocStatus.Permenant:
                    return "دائمی";
                case Enums.Entities.DocStatus.Final:
                    return "نهایی";
                default:
                    return "";
            }
        }
    }
}
