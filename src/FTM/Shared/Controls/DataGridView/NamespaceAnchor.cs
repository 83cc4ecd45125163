// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.Controls.DataGridView
{
    internal static class NamespaceAnchor
    {
    }
}
