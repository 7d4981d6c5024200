using System.ComponentModel;
using System.Reflection;

namespace Velviria.Models.Helpers.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>The member's [Description] text, or its name when it has none.</summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null) return string.Empty;
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
