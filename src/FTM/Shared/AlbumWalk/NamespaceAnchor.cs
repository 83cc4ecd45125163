// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.AlbumWalk
{
    internal static class NamespaceAnchor
    {
    }
}
