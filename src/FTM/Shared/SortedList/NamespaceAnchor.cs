// Keeps this namespace, which the module imports, in the program.
namespace FTM.Shared.SortedList
{
    internal static class NamespaceAnchor
    {
    }
}
