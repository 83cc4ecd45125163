// Keeps this namespace, which the module imports, in the program.
namespace FTM.Common
{
    internal static class NamespaceAnchor
    {
    }
}
