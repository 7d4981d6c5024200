/*
 * Describes a staff member by linking a user to a position and a permission group. It stores a
 * UId, a role, its own Permissions value, a manager flag and an optional birth date. Its
 * collections reach turns, turn reports and three separate AkSurgery collections, each for a
 * different relationship between a surgery and this person.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Solratix;

namespace Velviria.Models.Entities
{
    public class AkPersonels : EntityDef
    {
        public int PositionId { get; set; }
        public AkPositions Position { get; set; }

        public int PermissionGroupId { get; set; }

        public AkPermissionGroups PermissionGroup { get; set; }

        public int UserId { get; set; }
        public MainUsers User { get; set; }

        public int UId { get; set; }

        /// <summary>
        /// Role starts as AkRoles.Unknown and IsManager as false until code sets them.
        /// </summary>
        public AkRoles Role { get; set; } = AkRoles.Unknown;

        /// <summary>
        /// Permissions is stored both here and on the permission group. This class does not combine
        /// the two values.
        /// </summary>
        public AkPermissions Permissions { get; set; }

        public bool IsManager { get; set; } = false;

        public DateTime? BirthDate { get; set; }

        public ICollection<AkTurns> TurnCounters { get; set; }
        public ICollection<AkTurnReports> ReportCounters { get; set; }
        public ICollection<AkSurgery> Surgeries { get; set; }
        public ICollection<AkSurgery> SurgeryPhotographies { get; set; }
        public ICollection<AkSurgery> SurgeryAzmayesh { get; set; }
    }
}
