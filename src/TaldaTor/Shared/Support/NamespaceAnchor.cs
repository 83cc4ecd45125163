// Keeps this namespace, which the module imports, in the program.
namespace TaldaTor.Shared.Support
{
    internal static class NamespaceAnchor
    {
    }
}
