// Keeps this namespace, which the module imports, in the program.
namespace TaldaTor.Shared.Utils
{
    internal static class NamespaceAnchor
    {
    }
}
