// Stand-in for the PersianToolkit settings (not served here): holds the language the toolkit's controls use.
namespace PersianToolkit
{
    public class ConfigHelper
    {
        public enum Language { English, Persian, Farsi = Persian, Fa = Persian, Iran = Persian, FarsiIran = Persian }

        public static ConfigHelper Instance { get; } = new();

        public Language CurrentLanguage { get; private set; } = Language.Persian;

        public void SetLanguage(Language language) => CurrentLanguage = language;
    }
}

namespace PersianToolkit.Extensions
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class ExtensionsNamespaceMarker { }
}
