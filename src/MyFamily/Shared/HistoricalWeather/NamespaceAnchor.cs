// Keeps this namespace, which the module imports, in the program.
namespace MyFamily.Shared.HistoricalWeather
{
    internal static class NamespaceAnchor
    {
    }
}
