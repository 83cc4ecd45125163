// Keeps this namespace, which the module imports, in the program.
namespace FTM.UI.Common.CommandStatusHandler
{
    internal static class NamespaceAnchor
    {
    }
}
