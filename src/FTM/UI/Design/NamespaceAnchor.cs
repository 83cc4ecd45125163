// Keeps this namespace, which the module imports, in the program.
namespace FTM.UI.Design
{
    internal static class NamespaceAnchor
    {
    }
}
