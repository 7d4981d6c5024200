// Stand-in for the Stimulsoft base library (not served here): the license key holder and the namespaces callers import.
namespace Stimulsoft.Base
{
    public static class StiLicense
    {
        public static string Key { get; set; }
    }
}

namespace Stimulsoft.Base.Drawing
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class DrawingNamespaceMarker { }
}

namespace Stimulsoft.Base.Json.Linq
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class JsonLinqNamespaceMarker { }
}
