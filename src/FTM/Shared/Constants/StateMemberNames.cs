/*
 * Holds state key strings for the selected media, its container, the container list and media
 * warning suppression.
 */
namespace FTM.Shared.Constants
{
    public class StateMemberNames
    {
        public const string SelectedMedia = "SelectedMedia";
        public const string SelectedMediaContainer = "SelectedMediaContainer";
        public const string SelectedMediaContainerList = "SelectedMediaContainerList";
        public const string MediaSupressWarnings = "MediaSupressWarnings";
    }
}
