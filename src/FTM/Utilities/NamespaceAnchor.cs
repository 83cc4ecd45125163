// Keeps this namespace, which the module imports, in the program.
namespace FTM.Utilities
{
    internal static class NamespaceAnchor
    {
    }
}
