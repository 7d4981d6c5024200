/*
 * Wraps one TrSellFactors entity for display, so every property reads SellFactor when it is
 * accessed. The properties compute totals from its Articles, turn dates into Shamsi strings, give
 * Persian labels, and report on its tax submissions. Most tax properties read the latest tax
 * record by highest Row among those that succeeded and were not cancelled. Only IsReceived and Row
 * keep their own values, and SellFactor must be assigned first because most properties dereference
 * it directly.
 */
using Velviria.Models.Entities;
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Models.Dtos;
public class SellFactorDto
{
    public TrSellFactors SellFactor { get; set; }
    /// <summary>
    /// FormalUId is used only when the factor is formal and FormalUId is positive, so IsFormal true
    /// with FormalUId 0 falls back to UId.
    /// </summary>
    public int UId => SellFactor.IsFormal && SellFactor.FormalUId > 0 ? SellFactor.FormalUId : SellFactor.UId;


    public decimal TotalPrice
    {
        get
        {
            var totalPrice = SellFactor.Articles?.Sum(a => a.TotalPrice);
            var totalDiscount = SellFactor.Articles?.Sum(a => a.Discount);
            // If Articles is null, both sums are null and GetValueOrDefault returns 0. For
            // example, article totals 100 and 50 with discounts 10 and 0 give 140. Values assigned
            // through the setter are discarded.
            var data = totalPrice - totalDiscount;
            return data.GetValueOrDefault();
        }
        set
        {
        }
    }
    public decimal FinalPrice
    {
        get
        {
            var totalPrice = SellFactor.Articles?.Sum(a => a.FinalPrice);
            var extra = SellFactor.Extra;
            var cost = SellFactor.Cost;
            var discount = SellFactor.Discount;
            // With article final prices summing to 200, Extra 10, Cost 5 and Discount 15, the
            // result is 200. A null Articles makes the sum null, so the result is 0.
            var data = totalPrice + extra + cost - discount;
            return data.GetValueOrDefault();
        }
        set
        {
        }
    }

    public int TotalCount
    {
        get
        {
            int totalRow;
            // The count is the highest Row, not the number of articles, so rows 1, 2 and 5 give 5.
            if (SellFactor.Articles == null || SellFactor.Articles.Count == 0)
                totalRow = 0;
            else
                totalRow = SellFactor.Articles?.Max(a => a.Row) ?? 0;
            return totalRow;
        }
    }
    public string Date => SellFactor.Date.ConvertMiladiToShamsi();
    public string FactorType => SellFactor.FactorType == Enums.Entities.FactorTypes.Official ? "رسمی" : "غیررسمی";
    public bool IsReceived { get; set; }
    public int? DocUId => SellFactor.DocReference?.Doc?.UId;
    public string ExpireDate => SellFactor.ExpireDate?.ConvertMiladiToShamsi();
    public string CheckoutType => SellFactor.CheckoutType.GetDescription();

    public decimal? TotalTax
    {
        get
        {
            var totalTax = SellFactor.Articles?.Sum(a => a.Tax);
            var totalAvarez = SellFactor.Articles?.Sum(a => a.Avarez);
            // Returns null when Articles is null, not 0.
            return totalTax + totalAvarez;
        }
    }
    public decimal? TotalDiscount
    {
        get
        {
            var totalDiscount = SellFactor.Articles?.Sum(a => a.Discount);
            var discount = SellFactor.Discount;
            // Adds the per-article discounts to the factor-level discount, and gives null when
            // Articles is null.
            return totalDiscount + discount;
        }
    }

    public int Row { get; set; }


    public string CustomerName => SellFactor.Customer?.Name;
    public string CustomerEcoCode => SellFactor.Customer?.Person?.EcoCode;
    public string CustomerNationalId => SellFactor.Customer?.Person?.NationalCode;
    public string IsCashStatus => SellFactor.IsCash ?? false ? "نقدی" : "غیرنقدی";

    public string SourceType => SellFactor.SourceType.GetDescription();


    #region For Tax
    /// <summary>
    /// These two read the first tax record in stored order, with no filter on success or
    /// cancellation.
    /// </summary>
    public string TaxReferenceId => SellFactor?.TaxFactors?.FirstOrDefault()?.ReferenceId;
    public string TaxUId => SellFactor?.TaxFactors?.FirstOrDefault()?.UId;
    /// <summary>
    /// Picks the successful, uncancelled record with the highest Row, and gives null if there is
    /// none.
    /// </summary>
    public string TaxId => SellFactor?.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.TaxId;
    public string ConfirmationReferenceId => SellFactor?.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.ConfirmationReferenceId;
    public string Errors => SellFactor?.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.Errors;
    /// <summary>
    /// Because of the filter, this is true whenever a matching record exists and null otherwise.
    /// </summary>
    public bool? IsSuccess => SellFactor?.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.IsSuccess;
    public string TaxFactorStatus => SellFactor?.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.TaxFactorStatus.GetDescription();
    public string UpdatedAt => GetUpdatedAt(SellFactor.UpdatedAt);
    public string TaxSendDate => SellFactor.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.SendDate.ConvertMiladiToShamsi();
    public string TaxStatusDate => SellFactor.TaxFactors?.Where(a => a.IsSuccess && !a.IsCancelled)?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.StatusDate?.ConvertMiladiToShamsi();
    /// <summary>
    /// False when TaxFactors is null or when no record is both successful and uncancelled.
    /// </summary>
    public bool IsSendToTax => SellFactor.TaxFactors?.Any(a => a.IsSuccess && !a.IsCancelled) == true;
    public List<TaxFactorDto> TaxFactors => SellFactor.TaxFactors?.Select(a => new TaxFactorDto()
    {
        TaxFactor = a
    })?.ToList();
    /// <summary>
    /// Considers every tax record, including failed or cancelled ones.
    /// </summary>
    public int? TaxRow => SellFactor?.TaxFactors?.OrderByDescending(a => a.Row)?.FirstOrDefault()?.Row;
    #endregion

    #region Private Methods
    /// <summary>
    /// Returns an empty string for a null date or when the conversion throws.
    /// </summary>
    private string GetUpdatedAt(DateTime? updatedAt)
    {
        if (updatedAt == null)
            return "";

        try
        {
            return updatedAt?.ConvertMiladiToShamsi();
        }
        catch
        {
            return "";
        }
    }
    #endregion
}
