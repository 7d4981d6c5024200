// Stand-in for the Syncfusion WPF shared library (not served here): callers import its namespaces but use none of its types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Shared")]
[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Controls")]

namespace Syncfusion.Windows.Shared
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class SharedNamespaceMarker { }
}

namespace Syncfusion.Windows.Controls
{
    // Holds the namespace; callers import it but call nothing in it.
    public static class ControlsNamespaceMarker { }
}
