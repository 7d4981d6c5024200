/*
 * Immutable record of three integer ids, ProductId, UnitId and CatId, compared by value.
 */
using Velviria.Projects.Argon.Data.Models.Enums;

namespace Velviria.Projects.Argon.Data.Models
{
	public record Product(int ProductId, int UnitId, int CatId);
}
