// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Controls.Forms
{
    internal static class NamespaceAnchor
    {
    }
}
