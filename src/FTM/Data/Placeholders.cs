// Namespaces of the data layer that the module imports without using a type from them.
namespace FTM.Data.DF
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FTM.Data.KeyManager
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FTM.Data.Linq.Data
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FTM.Data.Invokers
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FTM.Data.Commands.SourceCitation
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FTM.Data.Commands.Events
{
    internal static class NamespaceAnchor
    {
    }
}

namespace FTM.Data.Commands.DataEntry
{
    internal static class NamespaceAnchor
    {
    }
}
