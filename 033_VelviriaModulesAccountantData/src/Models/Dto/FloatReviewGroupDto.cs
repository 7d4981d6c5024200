using System.Globalization;

namespace Velviria.Modules.Accountant.Data.Models.Dto;

// One float's totals in a group statement. RemainAmount is debit minus credit.
public class FloatReviewGroupDto
{
    public int FloatItemId { get; set; }
    public string FloatItemName { get; set; }
    public decimal TotalBedAmount { get; set; }
    public decimal TotalBesAmount { get; set; }
    public decimal RemainAmount => TotalBedAmount - TotalBesAmount;
    public string Remain => RemainAmount > 0
        ? RemainAmount.ToString("N0", CultureInfo.InvariantCulture) + " بد"
        : Math.Abs(RemainAmount).ToString("N0", CultureInfo.InvariantCulture) + " بس";
}
