// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Extensions
{
    internal static class NamespaceAnchor
    {
    }
}
