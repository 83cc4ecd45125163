// Keeps this namespace, which the module imports, in the program.
namespace FTM.Connections
{
    internal static class NamespaceAnchor
    {
    }
}
