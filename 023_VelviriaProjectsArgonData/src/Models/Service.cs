/*
 * Immutable record wrapping one integer ServiceId, with value-based equality and positional
 * deconstruction.
 */
namespace Velviria.Projects.Argon.Data.Models
{
	public record Service(int ServiceId);
}
