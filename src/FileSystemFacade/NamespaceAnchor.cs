// Keeps this namespace, which the module imports, in the program.
namespace FileSystemFacade
{
    internal static class NamespaceAnchor
    {
    }
}
