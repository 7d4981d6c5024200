/*
 * Wraps an enum value with its description as Name and an IsSelected flag, holding the data for
 * one selectable option.
 */
using Velviria.Models.Helpers.Extensions;

namespace Velviria.Projects.Solratix.Data.Dtos
{
    public class EnumValueDto<T> where T : Enum
    {
        /// <summary>
        /// Leaves IsSelected false.
        /// </summary>
        public EnumValueDto(T value)
        {
            Value = value;
        }

        public EnumValueDto(T value, bool isSelected)
        {
            Value = value;
            IsSelected = isSelected;
        }

        public T Value { get; set; }

        public string Name => Value.GetDescription();

        public bool IsSelected { get; set; }
    }
}
