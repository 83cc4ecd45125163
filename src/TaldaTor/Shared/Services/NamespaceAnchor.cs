// Keeps this namespace, which the module imports, in the program.
namespace TaldaTor.Shared.Services
{
    internal static class NamespaceAnchor
    {
    }
}
