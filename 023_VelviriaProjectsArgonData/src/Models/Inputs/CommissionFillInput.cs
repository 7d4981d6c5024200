/*
 * Plain settable data holder for one fill, with parties, time, price, amount, seller and buyer
 * commissions, referral commissions and a filled flag per side; it contains no logic.
 */
namespace Velviria.Projects.Argon.Data.Models.Inputs;

public class CommissionFillInput
{
    public Guid Serial { get; set; }

    /// <summary>
    /// Both party ids are nullable, so either side can be left unset.
    /// </summary>
    public int? SellerPersonId { get; set; }

    public int? BuyerPersonId { get; set; }

    public DateTime FillDateTime { get; set; }

    public decimal Price { get; set; }

    public decimal Amount { get; set; }

    public decimal SellerCommission { get; set; }

    public decimal BuyerCommission { get; set; }

    public decimal SellerReferalCommission { get; set; }

    public decimal BuyerReferalCommission { get; set; }

    public bool BuyerFilled { get; set; }

    public bool SellerFilled { get; set; }
}
