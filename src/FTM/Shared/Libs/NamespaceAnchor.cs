// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Libs
{
    internal static class NamespaceAnchor
    {
    }
}
