// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Configuration.V3
{
    internal static class NamespaceAnchor
    {
    }
}
