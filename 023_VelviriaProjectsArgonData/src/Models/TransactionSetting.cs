/*
 * Immutable record of a TxTypes value and two account ids; the person fields are optional,
 * defaulting to false and null.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models
{
    public record TransactionSetting(TxTypes TxType, int BedAccountId, int BesAccountId, bool HasPerson = false, Velviria.Projects.Argon.Data.Models.Enums.PersonSides? PersonSide = null, int? PersonGroupId = null);
}
