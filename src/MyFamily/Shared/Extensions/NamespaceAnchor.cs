// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}
