/*
 * Plain settable data holder for one commission entry (person, coin, commission type, amounts,
 * percentage, price) with no logic.
 */
using Velviria.Models.Enums.Argon;

namespace Velviria.Projects.Argon.Data.Models.Inputs;

public class CommissionInput
{
    public Guid Serial { get; set; }

    public DateTime CreatedDateTime { get; set; }

    public decimal Commission { get; set; }

    public int PersonId { get; set; }

    public decimal Amount { get; set; }

    public decimal Percentage { get; set; }

    public ArgonCoins Coin { get; set; }

    public ArgonCommissionTypes CommissionType { get; set; }

    public decimal Price { get; set; }

    /// <summary>
    /// Nullable, so readers must handle an entry without fill details.
    /// </summary>
    public CommissionFillInput? Fill { get; set; }
}
