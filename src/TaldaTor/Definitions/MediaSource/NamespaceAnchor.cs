// Keeps this namespace, which the module imports, in the program.
namespace TaldaTor.Definitions.MediaSource
{
    internal static class NamespaceAnchor
    {
    }
}
