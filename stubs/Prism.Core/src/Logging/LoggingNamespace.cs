// Stand-in for Prism (not served here): the Prism.Logging namespace, which callers import but take no type from.
namespace Prism.Logging
{
    internal static class LoggingNamespace { }
}
