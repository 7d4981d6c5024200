/*
 * Base class for every entity shown. It gives an int Id, an IsDeleted flag, a CreatedAt filled at
 * construction, and an optional UpdatedAt, UpdatedById and the user who made the update.
 */
using Velviria.Models.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Velviria.Models.Base
{
    public abstract class EntityDef
    {
        public int Id { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// DateTime.Now gives local time, so stored values depend on the clock and time zone of the
        /// machine that builds the object.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.Now;
        public DateTime? UpdatedAt { get; set; }
        public int? UpdatedById { get; set; }
        public MainUsers? UpdatedBy { get; set; }
    }

}
