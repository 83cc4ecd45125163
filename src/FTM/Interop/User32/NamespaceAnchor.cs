// Keeps this namespace, which the module imports, in the program.
namespace FTM.Interop.User32
{
    internal static class NamespaceAnchor
    {
    }
}
