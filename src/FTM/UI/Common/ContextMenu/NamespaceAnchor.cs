// Keeps this namespace, which the module imports, in the program.
namespace FTM.UI.Common.ContextMenu
{
    internal static class NamespaceAnchor
    {
    }
}
