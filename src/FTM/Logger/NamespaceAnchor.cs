// Keeps this namespace, which the module imports, in the program.
namespace FTM.Logger
{
    internal static class NamespaceAnchor
    {
    }
}
