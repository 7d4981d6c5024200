/*
 * Wraps a service-factor entity and exposes read-only display values computed from it: dates
 * formatted with ConvertMiladiToShamsi, price sums over its articles, customer fields and
 * tax-submission details. Every computed property reads ServiceFactor on each access, so
 * ServiceFactor must be set before any of them is read. Row is the only value stored separately.
 * Tax details always come from the first TaxServiceFactors entry.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Modules.Trade.Data.Models.Dto
{
    public class ServiceFactorDto
    {
        public TrServiceFactors ServiceFactor { get; set; }

        #region Abstract
        public string Date => ServiceFactor.Date.ConvertMiladiToShamsi();
        /// <summary>
        /// These three sums have no null check, so a null ServiceFactorArticles throws. An empty
        /// list sums to 0.
        /// </summary>
        public decimal TotalPrice => ServiceFactor.ServiceFactorArticles.Sum(a => a.TotalPrice);
        public decimal FinalPrice => ServiceFactor.ServiceFactorArticles.Sum(a => a.FinalPrice);
        public decimal Discount => ServiceFactor.ServiceFactorArticles.Sum(a => a.Discount);

        public int Row { get; set; }
        public int? DocUId => ServiceFactor.DocReference?.Doc?.UId;

        public bool IsSendToTax => ServiceFactor.TaxServiceFactors?.Any() == true;
        /// <summary>
        /// A null article list makes the result null. For example, Tax values 9 and 5 with Avarez
        /// values 3 and 0 give 14 + 3 = 17.
        /// </summary>
        public decimal? TotalTax => ServiceFactor.ServiceFactorArticles?.Sum(a => a.Tax) + ServiceFactor.ServiceFactorArticles?.Sum(a => a.Avarez);
        public decimal? TotalDiscount => ServiceFactor.ServiceFactorArticles?.Sum(a => a.Discount);

        public string CustomerName => ServiceFactor.Customer?.Name;
        public string CustomerEcoCode => ServiceFactor.Customer?.Person?.EcoCode;
        public string CustomerNationalId => ServiceFactor.Customer?.Person?.NationalCode;


        /// <summary>
        /// A null IsCash is tested with != true, so it gets the same label as false.
        /// </summary>
        public string IsCashStatus => ServiceFactor.IsCash != true ? "غیرنقدی" : "نقدی";
        /// <summary>
        /// When there are no tax entries, this and the other tax fields return null.
        /// </summary>
        public string TaxId => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.TaxId;
        public string TaxReferenceId => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.RefrenceId;
        public string TaxUId => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.UId;

        public string ConfirmationReferenceId => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.ConfirmationReferenceId;
        public string Errors => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.Errors;
        public bool? IsSuccess => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.IsSuccess;

        public string TaxSendDate => ServiceFactor.TaxServiceFactors?.FirstOrDefault()?.SendDate.ConvertMiladiToShamsi();
        public string TaxStatusDate => ServiceFactor.TaxServiceFactors?.FirstOrDefault()?.StatusDate?.ConvertMiladiToShamsi();

        public string TaxFactorStatus => ServiceFactor?.TaxServiceFactors?.FirstOrDefault()?.TaxFactorStatus.GetDescription();


        /// <summary>
        /// Each read builds a new list of wrappers, so edits made to the list itself are not kept.
        /// </summary>
        public List<ServiceOrderArticleDto> Articles => ServiceFactor.ServiceFactorArticles.Select(a => new ServiceOrderArticleDto { Article = a }).ToList();
        #endregion
    }
    public class ServiceOrderArticleDto
    {
        public TrServiceFactorArticles Article { get; set; }
        /// <summary>
        /// A null StartDate or EndDate yields a null string.
        /// </summary>
        public string StartDate => Article.StartDate?.ConvertMiladiToShamsi();
        public string EndDate => Article.EndDate?.ConvertMiladiToShamsi();
    }
}
