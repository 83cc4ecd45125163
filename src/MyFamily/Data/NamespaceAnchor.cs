// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Data
{
    internal static class NamespaceAnchor
    {
    }
}
