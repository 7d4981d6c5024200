/*
 * Adds a dated Desc note to a turn along with a user. A turn can hold many of these rows.
 */
using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    public class AkTurnDescs : EntityDef
    {
        public int TurnId { get; set; }
        public AkTurns Turn { get; set; }

        public string Desc { get; set; }

        public int UserId { get; set; }
        public MainUsers User { get; set; }
        public DateTime Date { get; set; }
    }
}
