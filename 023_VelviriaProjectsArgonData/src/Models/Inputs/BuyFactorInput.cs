/*
 * Carries one purchase as an immutable positional record that can be passed wherever IInput is
 * expected.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models.Inputs
{
    /// <summary>
    /// Cost, Extra and Discount are kept as separate values, and no total is computed here.
    /// </summary>
    public record BuyFactorInput
    (
        int UId, DateTime Date,
        string NationalCode, string PersonName,
        decimal Cost, decimal Extra, decimal Discount,
        string Desc, List<BuyArticleInput> Articles
    ) : IInput;
}
