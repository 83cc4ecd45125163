// The older spelling of the program's media link, for the comparer that still names it.
namespace VELBELIO.Shared
{
    public class MediaLink : FTM.Shared.MediaLink
    {
    }
}
