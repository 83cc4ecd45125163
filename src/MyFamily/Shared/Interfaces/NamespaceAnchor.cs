// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared.Interfaces
{
    internal static class NamespaceAnchor
    {
    }
}
