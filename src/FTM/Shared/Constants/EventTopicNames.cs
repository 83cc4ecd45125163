/*
 * Holds event topic strings for a global refresh, program settings changes, and media changes,
 * deletions, missing files and selection.
 */
namespace FTM.Shared.Constants
{
    public class EventTopicNames
    {
        public const string GlobalRefresh = "GlobalRefresh";
        public const string MediaChanged = "MediaChanged";
        public const string MediaDeleted = "MediaDeleted";
        public const string MediaMissing = "MediaMissing";
        public const string MediaSelected = "MediaSelected";
        public const string ProgramSettingsChanged = "ProgramSettingsChanged";
    }
}
