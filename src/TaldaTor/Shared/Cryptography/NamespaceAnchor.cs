// Keeps this namespace, which the module imports, in the program.
namespace TaldaTor.Shared.Cryptography
{
    internal static class NamespaceAnchor
    {
    }
}
