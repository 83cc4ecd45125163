// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.EventArgs
{
    internal static class NamespaceAnchor
    {
    }
}
