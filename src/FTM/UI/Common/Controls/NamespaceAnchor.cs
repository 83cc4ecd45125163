// Keeps this namespace, which the module imports, in the program.
namespace FTM.UI.Common.Controls
{
    internal static class NamespaceAnchor
    {
    }
}
