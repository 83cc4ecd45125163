// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared.Managers
{
    internal static class NamespaceAnchor
    {
    }
}
