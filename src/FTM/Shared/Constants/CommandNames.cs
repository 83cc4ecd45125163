/*
 * Holds the command name string for opening a media item.
 */
namespace FTM.Shared.Constants
{
    public class CommandNames
    {
        public const string MediaOpenMedia = "MediaOpenMedia";
    }
}
