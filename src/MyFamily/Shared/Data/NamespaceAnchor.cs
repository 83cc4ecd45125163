// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared.Data
{
    internal static class NamespaceAnchor
    {
    }
}
