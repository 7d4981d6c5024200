/*
 * Per-pattern SMS setting: a PatternTypes value, sample text and an activity flag that starts
 * false.
 */
using Velviria.Models.Base;
using Velviria.Models.Enums.Entities;

namespace Velviria.Models.Entities
{
    public class SmsSettings : EntityDef
    {
        public PatternTypes Pattern { get; set; }
        public bool IsActive { get; set; } = false;
        public string SampleText { get; set; }
    }
}
