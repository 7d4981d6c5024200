using Velviria.Models.Helpers.Extensions;

namespace Velviria
{
    /// <summary>An enum member with its display name, for lists and combo boxes.</summary>
    public class EnumModel<T> where T : struct, Enum
    {
        public EnumModel(T value)
        {
            Value = value;
            Name = value.GetDescription();
        }

        public T Value { get; }
        public string Name { get; }

        public static List<EnumModel<T>> Items => Enum.GetValues<T>().Select(a => new EnumModel<T>(a)).ToList();

        public override string ToString() => Name;
    }
}
