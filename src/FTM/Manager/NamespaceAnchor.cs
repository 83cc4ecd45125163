// Keeps this namespace, which the module imports, in the program.
namespace FTM.Manager
{
    internal static class NamespaceAnchor
    {
    }
}
