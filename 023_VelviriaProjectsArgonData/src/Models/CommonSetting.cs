/*
 * Immutable record grouping four integer ids; two instances are equal when all four match.
 */
namespace Velviria.Projects.Argon.Data.Models
{
    public record CommonSetting(int SaleMaliId, int UserId, int WarehouseId, int RobotId);
}
