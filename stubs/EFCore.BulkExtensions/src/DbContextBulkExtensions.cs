// Stand-in for EFCore.BulkExtensions (not served here): the namespace, which callers import but take no type from.
namespace EFCore.BulkExtensions
{
    internal static class BulkExtensionsNamespace { }
}
