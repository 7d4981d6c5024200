using Velviria.Models.Base;

namespace Velviria.Models.Entities
{
    /// <summary>
    /// The Argon settings, stored as one JSON text.
    /// </summary>
    public class ArgSettings : EntityDef
    {
        public string Settings { get; set; }
    }
}
