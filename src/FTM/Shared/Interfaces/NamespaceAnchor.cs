// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Interfaces
{
    internal static class NamespaceAnchor
    {
    }
}
