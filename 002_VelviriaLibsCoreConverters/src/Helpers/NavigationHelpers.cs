namespace Velviria.Libs.Core.Helpers
{
    // The shell's region names.
    public static class RegionNames
    {
        public const string ContentRegion = "ContentRegion";
    }

    // Describes a screen for navigation: its view name, title, description and the menu group it belongs to.
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class NavPageAttribute : Attribute
    {
        public NavPageAttribute(string name, string title, string description, string group)
        {
            Name = name;
            Title = title;
            Description = description;
            Group = group;
        }

        public string Name { get; }
        public string Title { get; }
        public string Description { get; }
        public string Group { get; }
    }
}
