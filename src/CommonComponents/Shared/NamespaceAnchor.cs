// Keeps this namespace, which the module imports, in the program.
namespace CommonComponents.Shared
{
    internal static class NamespaceAnchor
    {
    }
}
