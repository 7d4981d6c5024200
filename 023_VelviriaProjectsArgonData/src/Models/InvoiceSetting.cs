/*
 * Immutable record holding one integer FloatGroupId; two instances are equal when the ids match.
 */
namespace Velviria.Projects.Argon.Data.Models
{
    public record InvoiceSetting(int FloatGroupId);
}
