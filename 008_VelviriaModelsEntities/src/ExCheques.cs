using Velviria.Models.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Entities
{
    public class ExCheques : EntityDef
    {
        public int UId { get; set; }
        public int PaymentUId { get; set; }
        public int Row { get; set; }
        public string Number { get; set; }
        public DateTime ReceiptDate { get; set; }
        [Column(TypeName = "DECIMAL(18,2)")]
        public decimal Price { get; set; }
        public string BankName { get; set; }
        public string Desc { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// True for cheques we issue (payments); false for cheques received from others.
        /// </summary>
        public bool IsOurs { get; set; }

        public int? PersonId { get; set; }
        public FloatItems Person { get; set; }
        public int? FloatGroupId { get; set; }
        public FloatGroups FloatGroup { get; set; }
        public int? BankId { get; set; }
        public ExBanks Bank { get; set; }
        public int? NotebookPageId { get; set; }
        public ExCheckNotebookPages NotebookPage { get; set; }

        public ICollection<ExChequeStatuses> ChequeStatuses { get; set; }

        [InverseProperty(nameof(ExReceiveArticles.Cheque))]
        public ExReceiveArticles ReceiveArticle { get; set; }
        [InverseProperty(nameof(ExPaymentArticles.Cheque))]
        public ExPaymentArticles PaymentArticle { get; set; }
    }
}
