// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared
{
    internal static class NamespaceAnchor
    {
    }
}
