// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Extentions
{
    internal static class NamespaceAnchor
    {
    }
}
