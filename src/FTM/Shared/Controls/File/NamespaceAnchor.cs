// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Controls.File
{
    internal static class NamespaceAnchor
    {
    }
}
