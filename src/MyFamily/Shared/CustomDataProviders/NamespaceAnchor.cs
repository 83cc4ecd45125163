// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared.CustomDataProviders
{
    internal static class NamespaceAnchor
    {
    }
}
